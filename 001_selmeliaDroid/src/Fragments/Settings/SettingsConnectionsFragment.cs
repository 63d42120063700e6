using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Bindings;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.AppCompat.Widget;

namespace selmelia.Droid.Fragments.Settings
{
    /// <summary>
    /// Settings page that shows the Bluetooth link to the box and starts a data upload. Fields
    /// created in OnCreateView are disposed and nulled in OnDestroyView, so they are only valid
    /// between those two calls.
    /// </summary>
    [FragmentPresentation]
    public class SettingsConnectionsFragment : BaseFragment<SettingsConnectionsViewModel>
    {
        /// <summary>
        /// Binding object for the waiting instance.
        /// </summary>
        Waiting waitingModel;

        /// <summary>
        /// The fragment's container.
        /// </summary>
        ViewGroup _container;

        /// <summary>
        /// The fragment's main view.
        /// </summary>
        View _main;

        /// <summary>
        /// ble connection adapter settings heading.
        /// </summary>
        TextView _headingText;

        /// <summary>
        /// ble connection adapter settings sub heading.
        /// </summary>
        TextView _subHeadingText;

        // Const text in the box before the switch.
        TextView _connectionBleText;
        // Const text above the button.
        TextView _connectionUploadText;

        // Connect to upload the data.
        View _connectionUploadBar;

        // Switch 
        SwitchCompat _switchBleConnection;

        /// <summary>
        /// Service for keyboard activities.
        /// </summary>
        private InputMethodManager _keyboard;

        /// <summary>
        /// Binding set of the fragment.
        /// </summary>
        private MvxFluentBindingDescriptionSet<SettingsConnectionsFragment, SettingsConnectionsViewModel> set;

        public SettingsConnectionsFragment()
        {
        }

        public SettingsConnectionsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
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
            base.OnCreateView(inflater, container, savedInstanceState);

            this._container = container;
            // Clears whatever another page left in the shared container before this page's view is
            // returned. Otherwise both pages' views would stay in the layout.
            this._container.RemoveAllViewsInLayout();

            // Initialize keyboard service.
            this._keyboard = (InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);

            // Inflated with no parent so the view is not attached here. The framework attaches the
            // returned view to the container itself.
            this._main = this.BindingInflate(Resource.Layout.SettingsConnectionLayout, null);

            this._headingText = _main.FindViewById<TextView>(Resource.Id.settings_connection_heading);
            this._headingText.Text = Core.Resources.Strings.SettingsConnectionText;
            this._subHeadingText = _main.FindViewById<TextView>(Resource.Id.settings_connection_sub_heading);
            this._subHeadingText.Text = Core.Resources.Strings.SettingsConnectionSubHeading;
            this._connectionBleText = _main.FindViewById<TextView>(Resource.Id.settings_connection_body_text);
            this._connectionBleText.Text = Core.Resources.Strings.SettingsConnectionBleText;
            this._connectionUploadText = _main.FindViewById<TextView>(Resource.Id.settings_connection_upload_heading);
            this._connectionUploadText.Text = Core.Resources.Strings.SettingsConnectionUploadText;
            this._connectionUploadBar = _main.FindViewById<View>(Resource.Id.settings_connection_upload_bar);
            this._switchBleConnection = _main.FindViewById<SwitchCompat>(Resource.Id.settings_switch_ble_connections);

            // Setting up the waiting view
            this.waitingModel = this.TopActivity.Waiting();

            // The set is kept in a field rather than a local, so it stays reachable for the life
            // of the view.
            this.set = this.CreateBindingSet<SettingsConnectionsFragment, SettingsConnectionsViewModel>();
            // The switch reflects IsConnectedToBox, so its state follows the view model's
            // connection flag.
            this.set.Bind(_switchBleConnection).For(x => x.Checked).To(x => x.IsConnectedToBox);
            // The whole upload bar is the click target, not only its text.
            this.set.Bind(_connectionUploadBar).For(BindingNames.Click).To(x => x.UploadDataCommand);
            // Feeds the view model's waiting state into the activity's waiting view, so the view
            // model controls the loading indicator.
            this.set.Bind(waitingModel).For(v => v.Model).To(vm => vm.WaitingModel);
            set.Apply();

            return this._main;
        }

        #region Lifecycle

        /// <summary>
        /// Performs cleanup once the fragment has been destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            // The base call runs first so the framework finishes its own teardown before the
            // waiting model is released.
            base.OnDestroy();

            // Dispose the waiting model
            this.ViewModel.WaitingModel.DisposeIfDisposable();
        }

        /// <summary>
        /// Performs cleanup once the fragment's view has been destroyed.
        /// </summary>
        public override void OnDestroyView()
        {
            // The base call runs first, while the fields below still hold their views. Each field
            // is then nulled, so any later use of it fails instead of touching a released native
            // view.
            base.OnDestroyView();
            // Dispose the waiting model
            this.ViewModel.WaitingModel.DisposeIfDisposable();

            // Dispose the elements of the view.
            this._keyboard.Dispose();
            this._keyboard = null;

            this._switchBleConnection.Dispose();
            this._switchBleConnection = null;

            this._connectionUploadBar.Dispose();
            this._connectionUploadBar = null;

            this._connectionUploadText.Dispose();
            this._connectionUploadText = null;

            this._connectionBleText.Dispose();
            this._connectionBleText = null;

            this._subHeadingText.Dispose();
            this._subHeadingText = null;

            this._headingText.Dispose();
            this._headingText = null;

            this._main.Dispose();
            this._main = null;

            // Released last because OnPause and OnStop still set Hidden on it, and both callbacks
            // always run before this one.
            waitingModel.DisposeIfDisposable();
            this.waitingModel = null;
        }

        /// <summary>
        /// Called when he fragment has exited the foreground and has become invisible.
        /// </summary>
        public override void OnStop()
        {
            // Hides the loading icon so it does not stay visible when the page comes back or
            // another page takes its place.
            base.OnStop();

            // Stop the loading icon.
            this.waitingModel.Hidden = true;
        }

        /// <summary>
        /// Called when the fragment has exited the foreground and is no longer focused.
        /// </summary>
        public override void OnPause()
        {
            // Hidden already on pause, which runs before stop, so the icon goes away as soon as
            // the page loses focus.
            base.OnPause();

            // Stop the loading icon.
            this.waitingModel.Hidden = true;
        }

        #endregion
    }
}
