/*
 * Shows one vehicle teaser card in a list and turns the bound VehicleTeaserModel values into
 * direct view changes. The constructor sizes the card, finds its child views and sets the fixed
 * labels. It also sets up an image switcher that fades between two check icons, and defers the
 * MVVM bindings until a data context arrives. The bound properties then change view state in their
 * setters. The image path and demo flag share one helper that chooses a fallback picture. The
 * holder also acts as the switcher's view factory.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Droid.Bindings;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using FFImageLoading.Cross;
using System.Linq.Expressions;
using Android.Graphics;
using Android.Content.Res;
using Android.Views;
using Android.Views.Animations;

namespace selmelia.Droid.Adapter.ViewHolder
{
    public class VehicleViewHolder : BaseViewHolder, Android.Widget.ViewSwitcher.IViewFactory
    {
        private ImageSwitcher _selectVehicleImageSwitcher;
        private readonly Context _context;
        private MvxCachedImageView _image;
        private bool _isTitleEmpty;

        public VehicleViewHolder(Android.Views.View itemView, IMvxAndroidBindingContext context, Context appContext, int width):
            base(itemView, context)
        {
            _context = appContext;
            // Integer division happens first, so a width of 1000 gives 333 * 2 = 666 pixels, and
            // 1080 gives 720.
            ItemView.LayoutParameters.Width = ((width / 3) * 2);

            var fade_in = AnimationUtils.LoadAnimation(_context, Resource.Animation.fade_in);
            var fade_out = AnimationUtils.LoadAnimation(_context, Resource.Animation.fade_out);


            Android.Views.View viewGroup = itemView.FindViewById<Android.Views.View>(Resource.Id.group_list);

            _titleTextView = itemView.FindViewById<TextView>(Resource.Id.vehicle_teaser_title);
            _subTitleTextView = itemView.FindViewById<TextView>(Resource.Id.vehicle_teaser_subtitle);
            var constructionYear = itemView.FindViewById<TextView>(Resource.Id.vehicle_teaser_constructionYear);
            var cylinder = itemView.FindViewById<TextView>(Resource.Id.vehicle_teaser_cylinder);
            var capacity = itemView.FindViewById<TextView>(Resource.Id.vehicle_teaser_capacity);
            var power = itemView.FindViewById<TextView>(Resource.Id.vehicle_teaser_power);
             _image = itemView.FindViewById<MvxCachedImageView>(Resource.Id.group_list_image);

            _selectVehicleImageSwitcher = itemView.FindViewById<ImageSwitcher>(Resource.Id.selectVehicleImageSwitcher);
            _selectVehicleImageSwitcher.InAnimation = fade_in;
            _selectVehicleImageSwitcher.OutAnimation = fade_out;
            // The factory has to be set before the first SetImageResource below, because the
            // switcher builds its child ImageViews through MakeView.
            _selectVehicleImageSwitcher.SetFactory(this);

            // These captions come from shared string resources and are the same for every item, so
            // they are set once here and not bound.
            itemView.FindViewById<TextView>(Resource.Id.teaserPower).Text = Strings.TeaserPower;
            itemView.FindViewById<TextView>(Resource.Id.teaserCapacity).Text = Strings.TeaserCapacity;
            itemView.FindViewById<TextView>(Resource.Id.teaserCylinder).Text = Strings.TeaserCylinder;
            itemView.FindViewById<TextView>(Resource.Id.teaserConstructionYear).Text = Strings.TeaserConstructionYear;

            // Clips the card's children to the outline of the group view, so the image cannot draw
            // past its shape.
            viewGroup.ClipToOutline = true;

            // Shows the unselected icon at the start. The IsActivated setter returns early when
            // the value does not change, so a first bound value of false would not set any icon.
            _selectVehicleImageSwitcher.SetImageResource(Resource.Drawable.icon_ALPHA_check_TINTED_host_app_blue_02);

            // DelayBind runs the bindings once a data context is set. The fields used by the
            // property setters are already assigned above, so the setters can touch the views at
            // that point.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<VehicleViewHolder, VehicleTeaserModel>();
                set.Bind(_image).For(BindingNames.Click).To(vm => vm.AddPictureCommand);
                set.Bind(_image).For(imageView => imageView.ImagePath).To(vm => vm.PictureFile.Path);
                // The same path is also bound to this holder, so UpdateVehicleImage can put in a
                // placeholder when the path is missing.
                set.Bind(this).For(viewHolder => viewHolder.VehicleImagePath).To(vm => vm.PictureFile.Path);
                set.Bind(_titleTextView).To(vm => vm.Title);
                set.Bind(_subTitleTextView).To(vm => vm.Subtitle);
                set.Bind(constructionYear).To(vm => vm.ConstructionYear);
                set.Bind(cylinder).To(vm => vm.Cylinder);
                set.Bind(capacity).To(vm => vm.Capacity);
                set.Bind(power).To(vm => vm.Power);
                set.Bind(_selectVehicleImageSwitcher).For(BindingNames.Click).To(vm => vm.SelectVehicleCommand);
                set.Bind(this).For(viewHolder => viewHolder.IsActivated).To(vm => vm.IsSelected);
                set.Bind(this).For(viewHolder => viewHolder.IsDemo).To(vm => vm.IsDemo);
                set.Bind(this).For(viewHolder => viewHolder.IsTitleEmpty).To(x => x.HideTitle);
                set.Bind(this).For(viewHolder => viewHolder.IsSubtitleEmpty).To(x => x.HideSubtitle);
                set.Apply();
            });

            // At this point _isDemo is false and _vehicleImagePath is null, so the card starts
            // with the demo_bike_1 placeholder.
            UpdateVehicleImage();
        }


        /// <summary>
        /// When true, the title is hidden and the subtitle takes its place in bold at normal text
        /// size. When false, the title is only made visible again.
        /// </summary>
        public bool IsTitleEmpty
        {
            get => _isTitleEmpty;
            set
            {
                this._isTitleEmpty = value;
                if (this._isTitleEmpty)
                {
                    _titleTextView.Visibility = ViewStates.Gone;
                    _subTitleTextView.SetTypeface(null, TypefaceStyle.Bold);
                    // GetDimension returns pixels, so the size is passed as a pixel size.
                    _subTitleTextView.SetTextSize(ComplexUnitType.Px, (int)_context.Resources.GetDimension(Resource.Dimension.normalTextSize));
                }
                else
                {
                    _titleTextView.Visibility = ViewStates.Visible;
                }
            }
        }

        private bool _isSubtitleEmpty;

        public bool IsSubtitleEmpty
        {
            get => _isSubtitleEmpty;
            set
            {
                this._isSubtitleEmpty = value;
                _subTitleTextView.Visibility = _isSubtitleEmpty ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        private TextView _titleTextView;

        private TextView _subTitleTextView;

        private bool _isActivated;

        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
            set
            {
                // Skipping unchanged values keeps the switcher from replaying its fade when the
                // same selection state arrives again.
                if (this._isActivated == value)
                    return;
                this._isActivated = value;

                _selectVehicleImageSwitcher.SetImageResource(this._isActivated ? Resource.Drawable.icon_ALPHA_check_TINTED_host_app_blue_01 : Resource.Drawable.icon_ALPHA_check_TINTED_host_app_blue_02);
            }
        }

        private string _vehicleImagePath;
        private bool _isDemo;

        /// <summary>
        /// Only non-demo items with a null or empty path get the demo_bike_1 placeholder. In every
        /// other case the image is left to the ImagePath binding or to IsDemo.
        /// </summary>
        private void UpdateVehicleImage()
        {
            if (!_isDemo)
            {
                if (_vehicleImagePath == string.Empty || _vehicleImagePath == "" || _vehicleImagePath == null)
                {
                    _image.SetImageResource(Resource.Drawable.demo_bike_1);
                }
            }
        }

        public string VehicleImagePath
        {
            get => this._vehicleImagePath;
            set
            {
                this._vehicleImagePath = value;
                UpdateVehicleImage();

            }
        }

        /// <summary>
        /// When true, the demo_cycling picture is set, and the call to UpdateVehicleImage that
        /// follows then does nothing because _isDemo is set.
        /// </summary>
        public bool IsDemo
        {
            get => _isDemo;
            set
            {
                this._isDemo = value;
                if (_isDemo)
                {
                    _image.SetImageResource(Resource.Drawable.demo_cycling);
                }
                UpdateVehicleImage();
            }
        }

        /// <summary>
        /// The ImageSwitcher calls this to create the views it alternates between. CenterInside
        /// shows each icon whole, scaling it down only when it is larger than the view.
        /// </summary>
        public Android.Views.View MakeView()
        {
            ImageView imageView = new ImageView(_context);
            imageView.SetScaleType(ImageView.ScaleType.CenterInside);
            return imageView;
        }
    }
}
