/*
 * A recycler item that shows a fixed teaser card for adding a vehicle. Its width is two-thirds of
 * the width passed in, and its labels are filled once from static localized strings rather than
 * bound data.
 */
using Android.Views;
using Android.Widget;
using FFImageLoading.Cross;
using selmelia.Core.Model;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Vehicle;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewHolder
{
    public class AddVehicleViewHolder : BaseViewHolder
    {
        private MvxCachedImageView action;

        public AddVehicleViewHolder(View itemView, IMvxAndroidBindingContext context, int width) : base(itemView, context)
        {
            // Integer division runs first: 1080 gives 1080 / 3 = 360, then 720; 1000 gives 333,
            // then 666, so the remainder is lost.
            ItemView.LayoutParameters.Width = width / 3 * 2;

            action = itemView.FindViewById<MvxCachedImageView>(Resource.Id.icon);

            var powerValue = itemView.FindViewById<TextView>(Resource.Id.powerValue);
            var vehicleName = itemView.FindViewById<TextView>(Resource.Id.vehicleName);
            var capacityValue = itemView.FindViewById<TextView>(Resource.Id.capacityValue);
            var cylinderValue = itemView.FindViewById<TextView>(Resource.Id.cylinderValue);
            var selectType = itemView.FindViewById<TextView>(Resource.Id.selectType);

            // These texts are set directly and stay the same for every item this holder shows.
            powerValue.Text = Strings.TeaserPower;
            vehicleName.Text = Strings.LoginVehicleHeader;
            capacityValue.Text = Strings.TeaserCapacity;
            cylinderValue.Text = Strings.TeaserCylinder;
            selectType.Text = Strings.TeaserConstructionYear;

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<AddVehicleViewHolder, AddVehicleTeaserModel>();

                set.Apply();
            });
        }
    }
}
