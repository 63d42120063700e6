/*
 * A row in a warning sound list that binds a sound's Name to its title and its IsSelected flag to
 * the check mark's visibility. The constructor gets a position, and the holder built for position
 * 0 has its root layout shrunk to a thin 3 dp strip.
 */
using Android.Util;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model;
using selmelia.Droid.Converter;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace selmelia.Droid.Adapter.ViewHolder
{
    public class WarningSoundsViewHolder : MvxRecyclerViewHolder
    {
        public WarningSoundsViewHolder(View itemView, IMvxAndroidBindingContext context, int position) : base(itemView, context)
        {
            var titelSoundName = itemView.FindViewById<TextView>(Resource.Id.titelSoundName);
            var selectionCheckMark = itemView.FindViewById<TextView>(Resource.Id.selectionCheckMark);
            var linearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayout_root);

            // Position is read only when the holder is created, so the height change stays with
            // that holder object.
            if (position == 0)
            {
                // Converts 3 dp to pixels and rounds; at density 3 this gives 9 px.
                linearLayout.LayoutParameters.Height = (int)Java.Lang.Math.Round(TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, Android.App.Application.Context.Resources.DisplayMetrics));
                // Makes the new height take effect in the next layout pass.
                linearLayout.RequestLayout();
            }

            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<WarningSoundsViewHolder, SoundItemModel>();
                set.Bind(titelSoundName).For(x => x.Text).To(x => x.Name);
                // The converter turns the bool into a visibility state, so the check mark follows
                // the selection.
                set.Bind(selectionCheckMark).For(x => x.Visibility).To(x => x.IsSelected).WithConversion(Converters.BoolToVisibilityStatesConverter);
                set.Apply();
            });

        }
    }
}
