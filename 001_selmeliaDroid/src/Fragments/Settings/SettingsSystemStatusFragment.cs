/*
 * Builds the system status settings screen. OnCreateView inflates the layout through the MvvmCross
 * binding inflater, fills the fixed labels from the shared string resources, binds the app and
 * firmware version texts and two clickable bars to the SystemStatusViewModel, and restores a saved
 * scroll offset. OnDestroyView then disposes every view wrapper and the keyboard service the
 * fragment holds and clears those fields, so they are only usable between those two calls. The
 * cached container is not disposed.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Bindings;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Settings
{
    /// <summary>
    /// The view fields are set in OnCreateView and nulled in OnDestroyView, so code touching them
    /// outside that window meets null.
    /// </summary>
    [FragmentPresentation]
    public class SettingsSystemStatusFragment : BaseFragment<SystemStatusViewModel>
    {
        /// <summary>
        /// The fragment's container.
        /// </summary>
        ViewGroup _container;

        /// <summary>
        /// The fragment's main view.
        /// </summary>
        View _main;

        /// <summary>
        /// The fragment's main scroll view.
        /// </summary>
        ScrollView _srcollViewSystemStatus;

        // Firmware check bar
        View _firmwareUpdateCheckSettingsBar;

        // Factory settings bar
        View _factorySettingsSettingsBar;

        // Box heading text
        TextView _boxHeading;

        // Box subheading text
        TextView _boxSubHeading;

        // App version
        TextView _appVersionDescription;
        /// <summary>
        /// Filled by the binding to AppVersion, not by a fixed string.
        /// </summary>
        TextView _appVersionValue;

        // Firmware
        TextView _firmwareDescription;
        /// <summary>
        /// Filled by the binding to FirmwareVersion.
        /// </summary>
        TextView _firmwareValue;

        // Firmware update
        TextView _firmwareUpdateDescription;
        /// <summary>
        /// Unlike the two version values, this one gets a fixed resource string and no binding.
        /// </summary>
        TextView _firmwareUpdateValue;

        // Factory settings
        TextView _factorySettingsDescription;
        /// <summary>
        /// Also a fixed resource string with no binding.
        /// </summary>
        TextView _factorySettingsValue;


        /// <summary>
        /// Service for keyboard activities.
        /// </summary>
        private InputMethodManager _keyboard;

        /// <summary>
        /// Public parameterless constructor, which Android needs to recreate the fragment on its
        /// own.
        /// </summary>
        public SettingsSystemStatusFragment()
        {
        }

        /// <summary>
        /// Constructor Xamarin.Android uses to wrap an existing Java instance from its JNI handle.
        /// </summary>
        public SettingsSystemStatusFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates the fragment's views.
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Bundle of saved instance data.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Assumes a non-null container; the fragment must be placed into a view group for this
            // line to succeed.
            this._container = container;
            // RemoveAllViewsInLayout drops the container's current children without requesting a
            // new layout pass, so views from an earlier screen do not stay beside this one.
            this._container.RemoveAllViewsInLayout();

            // Here the container is cleared before the base call runs.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating with a null root leaves the view unattached; the framework adds the
            // returned view to the container itself.
            this._main = this.BindingInflate(Resource.Layout.SettingsSystemStatusLayout, null);

            // Kept so a saved scroll offset can be applied at the end of this method.
            this._srcollViewSystemStatus = _main.FindViewById<ScrollView>(Resource.Id.settings_scrollview_system_Status);

            // These bars are only tap targets; the fragment sets no click handler and relies on
            // the command bindings below.
            this._firmwareUpdateCheckSettingsBar = this._main.FindViewById<View>(Resource.Id.settings_system_status_firmware_check_bar);
            this._factorySettingsSettingsBar = this._main.FindViewById<View>(Resource.Id.settings_system_status_factory_settings_bar);

            this._boxHeading = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_heading);
            this._boxHeading.Text = Core.Resources.Strings.SettingsSystemStatusHeading;

            this._boxSubHeading = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_sub_heading);
            this._boxSubHeading.Text = Core.Resources.Strings.SettingsSystemStatusSubHeading;

            this._appVersionDescription = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_app_version_description);
            this._appVersionDescription.Text = Core.Resources.Strings.SettingsSystemStatusAppVersion;

            this._appVersionValue = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_app_version_value);

            this._firmwareDescription = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_firmware_description);
            this._firmwareDescription.Text = Core.Resources.Strings.SettingsSystemStatusFirmware;

            this._firmwareValue = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_firmware_value);

            this._firmwareUpdateDescription = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_firmware_update_description);
            this._firmwareUpdateDescription.Text = Core.Resources.Strings.SettingsSystemStatusFirmwareUpdate;

            this._firmwareUpdateValue = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_firmware_update_value);
            this._firmwareUpdateValue.Text = Core.Resources.Strings.SettingsSystemStatusFirmwareUpdateMethod;

            this._factorySettingsDescription = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_factory_settings_description);
            this._factorySettingsDescription.Text = Core.Resources.Strings.SettingsSystemStatusFactorySettings;

            this._factorySettingsValue = this._main.FindViewById<TextView>(Resource.Id.settings_system_status_factory_settings_value);
            this._factorySettingsValue.Text = Core.Resources.Strings.SettingsSystemStatusFactorySettingsDescription;

            // Local binding set, applied once; the fragment keeps no reference to it afterwards.
            var set = this.CreateBindingSet<SettingsSystemStatusFragment, SystemStatusViewModel>();

            // With no For, MvvmCross uses the TextView's default target, its Text, so the label
            // shows the view model's AppVersion value.
            set.Bind(this._appVersionValue).To(x => x.AppVersion);
            set.Bind(this._firmwareValue).To(x => x.FirmwareVersion);

            // A tap on the bar runs the bound view model command; whatever it does is decided in
            // the view model.
            set.Bind(this._firmwareUpdateCheckSettingsBar).For(BindingNames.Click).To(x => x.FirmwareUpdateCheckBarClickCommand);
            set.Bind(this._factorySettingsSettingsBar).For(BindingNames.Click).To(x => x.FactorySettingsBarClickCommand);

            // Nothing in the set is bound until Apply runs.
            set.Apply();

            // Initialize keyboard service.
            this._keyboard = (InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);

            // LOAD SCROLLVIEW POSITION.
            var savedPosition = savedInstanceState?.GetIntArray("scrollSystemStatusSettingsPosition");
            // On a first creation the bundle is null, the null-conditional read yields null and no
            // scroll happens.
            if (savedPosition != null)
            {
                // The array is read as x at index 0 and y at index 1, so it must hold at least two
                // values; for example {0, 480} scrolls 480 pixels down.
                this._srcollViewSystemStatus.ScrollTo(savedPosition[0], savedPosition[1]);
            }

            // The inflated root goes back to the framework and also stays in _main until
            // OnDestroyView.
            return this._main;
        }

        /// <summary>
        /// Performs cleanup once the fragment's view has been destroyed.
        /// </summary>
        public override void OnDestroyView()
        {
            // Base cleanup runs first, then each wrapper is released in turn.
            base.OnDestroyView();

            // Dispose releases the managed wrapper of the Java view; each field is nulled right
            // after so no later code reaches a released wrapper.
            this._main.Dispose();
            this._main = null;

            this._srcollViewSystemStatus.Dispose();
            this._srcollViewSystemStatus = null;

            this._firmwareUpdateCheckSettingsBar.Dispose();
            this._firmwareUpdateCheckSettingsBar = null;

            this._factorySettingsSettingsBar.Dispose();
            this._factorySettingsSettingsBar = null;

            this._boxHeading.Dispose();
            this._boxHeading = null;

            this._boxSubHeading.Dispose();
            this._boxSubHeading = null;

            this._appVersionDescription.Dispose();
            this._appVersionDescription = null;

            this._appVersionValue.Dispose();
            this._appVersionValue = null;

            this._firmwareDescription.Dispose();
            this._firmwareDescription = null;

            this._firmwareValue.Dispose();
            this._firmwareValue = null;

            this._firmwareUpdateDescription.Dispose();
            this._firmwareUpdateDescription = null;

            this._firmwareUpdateValue.Dispose();
            this._firmwareUpdateValue = null;

            this._factorySettingsDescription.Dispose();
            this._factorySettingsDescription = null;

            this._factorySettingsValue.Dispose();
            this._factorySettingsValue = null;

            // The input method manager fetched in OnCreateView is released here along with the
            // views.
            this._keyboard.Dispose();
            this._keyboard = null;
        }
    }
}
