/*
 * Shows the vehicle list as a selection dialog with the settings heading and description, and with
 * the demo-mode link always hidden. When it opens over a MainView whose status-bar connect button
 * is visible, it hides that button, the help button and their backgrounds. PresentationAttribute
 * chooses an initial dialog presentation when the top activity is LoginContentActivity, and the
 * main-view dialog presentation otherwise. Unlike the settings variant, it binds no scroll
 * position and builds no dialog of its own.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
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
    [DialogPresentationMainViewModel]
    public class VehiclesSelectFragment : BaseVehiclesFragment<VehiclesSelectViewModel>, IMvxOverridePresentationAttribute
    {
        private TextView _demoModus;
        private BottomNavigationView _qaBar;

        public VehiclesSelectFragment()
        {
        }

        public VehiclesSelectFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Narrows the base fragment's inflated view to the shared vehicles section; all
            // lookups below are made inside it.
            View view = base.OnCreateView(inflater, container, savedInstanceState).FindViewById(Resource.Id.fragment_VehiclesInSettings);

            // Drops the container's current children before this view is returned.
            container.RemoveAllViewsInLayout();

            // If Activity is not a MainView, the null-conditional gives null, the comparison is
            // false and nothing is hidden. Nothing in this fragment makes these views visible
            // again.
            if ((Activity as MainView)?._statusBarConnectButton.Visibility == ViewStates.Visible)
            {
                (Activity as MainView)._statusBarConnectButtonBackground.Visibility = ViewStates.Gone;
                (Activity as MainView)._statusBarConnectButton.Visibility = ViewStates.Gone;
                (Activity as MainView)._helpButtonBackground.Visibility = ViewStates.Gone;
                (Activity as MainView)._helpButtonLayout.Visibility = ViewStates.Gone;
            }

            TextView vehicleHeadingText = view.FindViewById<TextView>(Resource.Id.VehicleHeadingText);
            vehicleHeadingText.Text = Strings.SettingsCarText;

            TextView descriptionVehicleText = view.FindViewById<TextView>(Resource.Id.DescriptionVehiclesText);
            descriptionVehicleText.Text = Strings.SettingsVehicleSubHeading;   
            
            _demoModus = view.FindViewById<TextView>(Resource.Id.demoModus);
            _demoModus.Visibility = ViewStates.Gone;

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Only the demo link is held in a field; the heading and description views are locals
            // that are not kept past OnCreateView.
            _demoModus.Dispose();
            _demoModus = null;
        }

        public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
        {
            if (TopActivity.GetType() == typeof(LoginContentActivity))
            {
                // The login activity gets the initial dialog presentation instead of the one named
                // on the class.
                return new DialogPresentationInitial();
            }

            return new DialogPresentationMainViewModel();
        }
    }
}
