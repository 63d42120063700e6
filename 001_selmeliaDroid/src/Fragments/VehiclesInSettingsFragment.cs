/*
 * Shows the vehicle list in one of two roles, chosen by whether the top activity is
 * LoginContentActivity. During login it offers a demo-mode link and a blocking progress dialog;
 * anywhere else it shows the settings heading and description. OnCreateView sets up the texts and
 * builds the dialog in SetDialog only in the login role. The bound Position property then scrolls
 * the cards list whenever SelectedPosition changes. PresentationAttribute makes the same activity
 * check to choose the presentation, and OnDestroyView tears down the dialog and the views it
 * holds.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Droid.Activities;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Strings = selmelia.Core.Resources.Strings;

namespace selmelia.Droid.Fragments
{
    [FragmentPresentation]
    public class VehiclesInSettingsFragment : BaseVehiclesFragment<VehiclesViewModel>, IMvxOverridePresentationAttribute
    {
        private TextView descriptionVehicleText;
        private TextView _demoModus;
        private int _position;

        private AlertDialog.Builder dialogBuilder;
        private AlertDialog dialog;

    
        public VehiclesInSettingsFragment()
        {
        }

        public VehiclesInSettingsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Narrows the base fragment's inflated view to the vehicles section, so every later
            // lookup is made inside it.
            View view = base.OnCreateView(inflater, container, savedInstanceState)
                .FindViewById(Resource.Id.fragment_VehiclesInSettings);

            // Drops the container's current children before this view is returned.
            container.RemoveAllViewsInLayout();

            TextView vehicleHeadingText = view.FindViewById<TextView>(Resource.Id.VehicleHeadingText);
            descriptionVehicleText = view.FindViewById<TextView>(Resource.Id.DescriptionVehiclesText);
            descriptionVehicleText.Text = Strings.SettingsVehicleSubHeading;
            _demoModus = view.FindViewById<TextView>(Resource.Id.demoModus);
            _demoModus.Text = Strings.VehicleContinueWithDemoMode;
            // The handler is attached in both branches, but the link is visible only in the login
            // branch. That branch is also the only place SetDialog builds the dialog the handler
            // shows.
            _demoModus.Click += DemoModusOnClick;
            MvxFluentBindingDescriptionSet<VehiclesInSettingsFragment, VehiclesViewModel> set = this.CreateBindingSet<VehiclesInSettingsFragment, VehiclesViewModel>();

            if (TopActivity.GetType() == typeof(LoginContentActivity))
            {
                descriptionVehicleText.Visibility = ViewStates.Gone;
                vehicleHeadingText.Text = Strings.LoginVehicleHeader;
                _demoModus.Visibility = ViewStates.Visible;
                _demoModus.PaintFlags = PaintFlags.UnderlineText;
                ImageView logo = view.FindViewById<ImageView>(Resource.Id.ImageHelpLoginContent);
                logo.Visibility = ViewStates.Gone;
                SetDialog();
            }
            else
            {
                _demoModus.Visibility = ViewStates.Gone;
                descriptionVehicleText.Visibility = ViewStates.Visible;
                vehicleHeadingText.Text = Strings.SettingsCarText;
            }

            set
                .Bind(this)
                .For(x => x.Position)
                .To(x => x.SelectedPosition);

            set.Apply();

            return view;
        }

        public int Position
        {
            get => _position;
            set
            {
                _position = value;

                // cards comes from the base fragment. The cast throws if its layout manager is not
                // a LinearLayoutManager.
                LinearLayoutManager layoutManager = (LinearLayoutManager)cards.GetLayoutManager();
                layoutManager.StackFromEnd = true;

                int width;
                if (MainView.PortraitSize == null)
                {
                    width = GetWidthOfScreen() / 5;
                }
                else
                {
                    width = MainView.PortraitSize.Item2 / 5;
                }

                // The offset is a fifth of the portrait width, taken from MainView.PortraitSize
                // when it is set and from the display otherwise. On a 1080-pixel-wide screen the
                // selected card is placed 216 pixels in from the list edge.
                layoutManager.ScrollToPositionWithOffset(_position, width);
            }
        }

        private int GetWidthOfScreen()
        {
            // Reads the full display width in pixels through the top activity's window manager.
            IWindowManager windowManager = TopActivity.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            DisplayMetrics metrics = new DisplayMetrics();
            windowManager.DefaultDisplay.GetMetrics(metrics);
            return metrics.WidthPixels;
        }

        private void SetDialog()
        {
            dialogBuilder = new AlertDialog.Builder(Activity, Android.Resource.Style.ThemeHolo);
            LayoutInflater inflater = LayoutInflater.From(Activity);
            // If no inflater is available, the dialog is still built, but without the indicator
            // layout.
            if (inflater != null)
            {
                View viewIndicator = inflater.Inflate(Resource.Layout.indicator, null);

                TextView indicatorText = viewIndicator.FindViewById<TextView>(Resource.Id.indicator_title);
                indicatorText.Text = Strings.IndicatorTitle;
                dialogBuilder.SetView(viewIndicator);
            }
            // Because it is not cancelable, back and outside taps leave it open; in this class
            // only OnDestroyView dismisses it.
            dialogBuilder.SetCancelable(false);

            dialog = dialogBuilder.Create();

            dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.shadow_op_keyboard);
            Android.Views.Window window = dialog.Window;
            window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            window.SetGravity(GravityFlags.Center);
        }

        private void DemoModusOnClick(object sender, EventArgs e)
        {
            // The dialog is shown before the command executes, and nothing here hides it again
            // until the view is destroyed.
            dialog.Show();
            this.ViewModel.ContinueWithDemoModeCommand.Execute();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            descriptionVehicleText.Dispose();
            descriptionVehicleText = null;
            if (dialogBuilder != null)
            {
                dialogBuilder.Dispose();
                dialogBuilder = null;
            }

            if (dialog != null)
            {
                // A dialog that is still showing is dismissed before disposal, so it does not
                // outlive the view.
                dialog.Dismiss();
                dialog.Dispose();
                dialog = null;
            }

            if (_demoModus != null)
            {
                _demoModus.Dispose();
                _demoModus = null;
            }
        }

        /// <summary>
        /// Replaces the class-level FragmentPresentation per request: LoginContentPresentation
        /// inside the login activity, otherwise a plain FragmentPresentationAttribute.
        /// </summary>
        public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
        {
            if (TopActivity.GetType() == typeof(LoginContentActivity))
            {
                return new LoginContentPresentation();
            }

            return new FragmentPresentationAttribute();
        }
    }
}
