/*
 * Builds the app's settings screen: it inflates a binding-aware layout, fills each label from the
 * core string resources, and wires the tappable bars to view model commands through one MvvmCross
 * binding set. OnCreateView stores the parent container, marks the fourth bottom navigation item
 * as selected and hides the status bar connect and help controls. It then hands off to
 * SetSettingsFragment, which builds and returns the view. The scroll offset is written to the
 * bundle in OnSaveInstanceState and read back in SetSettingsFragment. OnDestroyView disposes every
 * cached view wrapper and sets its field to null, so these fields hold views only from
 * SetSettingsFragment until OnDestroyView.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Activities;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using selmelia.Droid.Infrastructure;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using CoreSettingsRes = selmelia.Core.Resources.Strings;

namespace selmelia.Droid.Fragments.Settings
{
    /// <summary>
    /// The type argument is the view model that CreateBindingSet binds against, so every property
    /// and command named in SetSettingsFragment must exist on AppSettings_ViewModel.
    /// </summary>
    [FragmentPresentation]
    public class AppSettingsFragment : BaseFragment<AppSettings_ViewModel>
    {
        /// <summary>
        /// Parent passed to OnCreateView; SetSettingsFragment calls RemoveAllViewsInLayout on it,
        /// so it has to be assigned before that method runs and must not be null.
        /// </summary>
        private ViewGroup _container;

        #region General_Views

        /// <summary>
        /// Root of the inflated layout; every FindViewById below searches inside it, and it is the
        /// view returned to the fragment manager.
        /// </summary>
        private View _mainView;
        #endregion

        #region TextView

        /// <summary>
        /// Most of these labels get fixed text from CoreSettingsRes in SetSettingsFragment;
        /// _textUserSettings gets none there and is filled by the UserName binding instead.
        /// </summary>
        private TextView _settingsHeading,
                          _userHeading,
                          _textDashBoardSettings,
                          _textUserSettings,
                          _systemHeading,
                          _settingsCarText,
                          _textSensorsSettings,
                          _textWarningSettings,
                          _textUnitsSettings,
                          _textConnectionsSettings,
                          _textSelmeliaBoxSettings,
                          _displayHeading,
                          _textDisplaySettings,
                          _systemStatusHeading,
                          _textSystemStatusSettings,
                          _communityHeading,
                          _textCommunitySettings,
                          _helpAndContactHeading,
                          _textHelpAndContactSettings,
                          _privacyHeading,
                          _textPrivacySettings;

        #endregion

        #region BarViews

        /// <summary>
        /// Tappable rows, each bound to one view model click command; _dashBoardSettingsBar also
        /// has its visibility bound.
        /// </summary>
        private View _dashBoardSettingsBar,
                      _carSettingsBar,
                      _userSettingsBar,
                      _sensorSettingsBar,
                      _warningSettingsBar,
                      _connectionsSettingsBar,
                      _unitSettingsBar,
                      _boxSettingsBar,
                      _viewSettingsBar,
                      _systemStatusSettingsBar,
                      _communitySettingsBar,
                      _helpAndContactSettingsBar,
                      _privacySettingsBar;

        #endregion

        #region ScrollViews

        /// <summary>
        /// Source and target of the saved scroll offset; it is set to null in OnDestroyView, which
        /// is why OnSaveInstanceState checks it before use.
        /// </summary>
        private ScrollView _scrollViewAppSettings;

        #endregion

        /// <summary>
        /// Android re-creates fragments through a public parameterless constructor, so this one
        /// must remain even though it is empty.
        /// </summary>
        public AppSettingsFragment()
        {

        }

        /// <summary>
        /// Used by the Xamarin runtime when it has to wrap an existing Java-side instance of this
        /// fragment.
        /// </summary>
        public AppSettingsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A retained fragment keeps this instance, and its fields, when the activity is
            // re-created, but OnCreateView still runs again and rebuilds every view.
            RetainInstance = true;

            _container = container;

            // The view the base method may return is discarded; the view actually shown is the one
            // SetSettingsFragment builds.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Clears any children left in the parent without requesting a new layout pass;
            // SetSettingsFragment clears it a second time.
            _container.RemoveAllViewsInLayout();

            //setting _bottomBar item selected
            (Activity as MainView)?._bottomNavigationBar.Menu.GetItem(3).SetChecked(true);

            // This line casts without the null-conditional operator, so the host activity has to
            // be a MainView here. Because the condition tests the connect button itself, after the
            // chained assignment sets all four views to Gone the block is skipped on later calls.
            if ((Activity as MainView)._statusBarConnectButton.Visibility == ViewStates.Visible)
                (Activity as MainView)._statusBarConnectButtonBackground.Visibility
                    = (Activity as MainView)._statusBarConnectButton.Visibility
                        = (Activity as MainView)._helpButtonBackground.Visibility
                            = (Activity as MainView)._helpButtonLayout.Visibility
                                = ViewStates.Gone;
            
            // The bundle is passed on so that SetSettingsFragment can restore the scroll offset.
            return SetSettingsFragment(savedInstanceState);

        }

        public override void OnResume()
        {
            // The base call comes first, as the fragment lifecycle requires.
            base.OnResume();

            // Sets the retain flag again on every resume, matching the assignment in OnCreateView.
            RetainInstance = true;
        }

        /// <summary>
        /// Each call inflates a fresh layout, reassigns every view field and creates a new binding
        /// set, so it can rebuild the screen when it is called again. It depends on _container
        /// having been set by OnCreateView.
        /// </summary>
        public View SetSettingsFragment(Bundle savedInstanceState)
        {
            _container.RemoveAllViewsInLayout();

            // Passing a null root means the layout is not attached here; the fragment manager adds
            // the returned view to its container.
            _mainView = this.BindingInflate(Resource.Layout.fragment_app_settings, null);

            #region Mapping ScrollViews

            _scrollViewAppSettings = _mainView
                .FindViewById<ScrollView>(Resource.Id.scrollViewSettings);

            #endregion

            #region Mapping TextView

            _settingsHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.textSettings);
            // Label text comes from the core resource class rather than the Android layout, so it
            // follows that class's resource culture.
            _settingsHeading.Text = CoreSettingsRes.SettingsViewHeading;

            _userHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.userHeading);
            _userHeading.Text = CoreSettingsRes.SettingsUserHeading;

            // No text is assigned to this label here; it is filled from the view model's UserName
            // by the binding further down.
            _textUserSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textUser);
            _userSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.userSettingsBar);

            _dashBoardSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.dashBoardSettingsBar);
            _textDashBoardSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textDashBoardSettings);
            _textDashBoardSettings.Text = CoreSettingsRes.SettingsDashboardText;

            _systemHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.textSystemSettingsHeader);
            _systemHeading.Text = CoreSettingsRes.SettingsSystemHeading;

            // The car bar's label is this currentCarTypeInfo view, which is set to the static car
            // text.
            _settingsCarText = _mainView
                    .FindViewById<TextView>(Resource.Id.currentCarTypeInfo);
            _settingsCarText.Text = CoreSettingsRes.SettingsCarText;

            _carSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.carSettingsBar);

            _textSensorsSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textSensorsSettings);
            _textSensorsSettings.Text = CoreSettingsRes.SettingsSensorsText;

            _sensorSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.sensorSettingsBar);

            _textWarningSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textWarningSettings);
            _textWarningSettings.Text = CoreSettingsRes.SettingsWarningText;

            _warningSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.warningSettingsBar);

            _textUnitsSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textUnitsSettings);
            _textUnitsSettings.Text = CoreSettingsRes.SettingsUnitsText;

            _unitSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.unitSettingsBar);

            // The box bar's label is set further down through _textSelmeliaBoxSettings.
            _boxSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.boxSettingsBar);

            _textConnectionsSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textconnectionSettings);
            _textConnectionsSettings.Text = CoreSettingsRes.SettingsConnectionText;

            _connectionsSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.connectionSettingsBar);

            _textSelmeliaBoxSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textSelmeliaBoxSettings);
            _textSelmeliaBoxSettings.Text = CoreSettingsRes.SettingsSelmeliaBoxText;

            _displayHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.generalSettingsHeader);
            _displayHeading.Text = CoreSettingsRes.SettingsDisplayHeading;

            _textDisplaySettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textViewSettings);
            _textDisplaySettings.Text = CoreSettingsRes.SettingsDisplayText;

            _viewSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.viewSettingsBar);

            _systemStatusSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.systemStatusSettingsBar);

            _systemStatusHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.textSystemStatusSettingsHeader);
            _systemStatusHeading.Text = CoreSettingsRes.SettingsSystemStatusHeading;

            _textSystemStatusSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textSystemStatusSettings);
            _textSystemStatusSettings.Text = CoreSettingsRes.SettingsSystemStatusText;

            _communitySettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.communitySettingsBar);

            _communityHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.textCommunitySettingsHeader);
            _communityHeading.Text = CoreSettingsRes.SettingsCommunityHeading;

            _textCommunitySettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textCommunitySettings);
            _textCommunitySettings.Text = CoreSettingsRes.SettingsCommunityText;

            _helpAndContactSettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.helpAndContactSettingsBar);

            _helpAndContactHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.textHelpAndContactSettingsHeader);
            _helpAndContactHeading.Text = CoreSettingsRes.SettingsHelpAndContactHeading;

            _textHelpAndContactSettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textHelpAndContactSettings);
            _textHelpAndContactSettings.Text = CoreSettingsRes.SettingsHelpAndContactText;

            _privacySettingsBar = _mainView
                    .FindViewById<View>(Resource.Id.privacySettingsBar);

            _privacyHeading = _mainView
                    .FindViewById<TextView>(Resource.Id.textPrivacySettingsHeader);
            _privacyHeading.Text = CoreSettingsRes.SettingsPrivacyHeading;

            _textPrivacySettings = _mainView
                    .FindViewById<TextView>(Resource.Id.textPrivacySettings);
            _textPrivacySettings.Text = CoreSettingsRes.SettingsPrivacyText;
            #endregion

            //recreate scrollview positions in case of main-menu-button-clicked => android recreates this fragment!
            var scrollPositionsSettings = savedInstanceState?.GetIntArray("scrollSettingsPosition");
            // The array holds [x, y] in the order OnSaveInstanceState writes it; for example, a
            // saved {0, 840} scrolls the list back to y = 840. With no bundle, or no entry under
            // that key, the view starts at the top.
            if (scrollPositionsSettings != null)
                _scrollViewAppSettings.ScrollTo(scrollPositionsSettings[0], scrollPositionsSettings[1]);


            // Nothing is bound until Apply is called on this set, so every Bind below must come
            // before that call.
            var set = this.CreateBindingSet<AppSettingsFragment, AppSettings_ViewModel>();
            // One-way display of the user's name on the user row, which has no static label of its
            // own.
            set.Bind(_textUserSettings).To(x => x.UserName);

            // When OnlineUser is true the dashboard bar is shown; when it is false the converter
            // gives a non-visible state, so the bar and its click command cannot be reached.
            set.Bind(_dashBoardSettingsBar)
                .For(a => a.Visibility)
                .To(x => x.OnlineUser)
                .WithConversion(Converters.BoolToVisibilityStatesConverter);

            #region Binding_CommandCommands

            // The dashboard bar carries two bindings from the same set: the visibility binding
            // above and this click binding.
            set.Bind(_dashBoardSettingsBar)
                .For(BindingNames.Click).To(x => x.DashBoardSettingsClickCommand);

            set.Bind(_userSettingsBar)
                .For(BindingNames.Click).To(x => x.UserSettingsClickCommand);

            set.Bind(_carSettingsBar)
                .For(BindingNames.Click).To(x => x.CarSettingsClickCommand);

            set.Bind(_sensorSettingsBar)
                .For(BindingNames.Click).To(x => x.SensorsClickCommand);

            set.Bind(_warningSettingsBar)
                .For(BindingNames.Click).To(x => x.WarningSettingsClickCommand);

            set.Bind(_unitSettingsBar)
                .For(BindingNames.Click).To(x => x.UnitsSettingsClickCommand);

            set.Bind(_boxSettingsBar)
                .For(BindingNames.Click).To(x => x.BoxSettingsClickCommand);

            set.Bind(_connectionsSettingsBar)
                .For(BindingNames.Click).To(x => x.ConnectionsSettingsClickCommand);

            // The view bar opens the display settings, matching the display label set above.
            set.Bind(_viewSettingsBar)
                .For(BindingNames.Click).To(x => x.DisplaySettingsClickCommand);

            set.Bind(_systemStatusSettingsBar)
                .For(BindingNames.Click).To(x => x.SystemStatusClickCommand);

            set.Bind(_helpAndContactSettingsBar)
                .For(BindingNames.Click).To(x => x.HelpAndContactClickCommand);

            set.Bind(_communitySettingsBar)
                .For(BindingNames.Click).To(x => x.CommunityClickCommand);

            set.Bind(_privacySettingsBar)
                .For(BindingNames.Click).To(x => x.PrivacyClickCommand);
            #endregion

            // Activates every binding in the set at once; it has to run before the view is
            // returned so that labels and clicks are live when the view is shown.
            set.Apply();
            return _mainView;
        }

        public override void OnPause()
        {
            // Only forwards to the base; the scroll offset is saved in OnSaveInstanceState, not
            // here.
            base.OnPause();
        }

        //save scroll position
        public override void OnSaveInstanceState(Bundle outState)
        {
            // The key written below must match the key read in SetSettingsFragment, or the restore
            // step finds null and skips scrolling.
            base.OnSaveInstanceState(outState);

            // State can be saved after OnDestroyView has set the scroll view to null; this check
            // skips writing the offset then.
            if (_scrollViewAppSettings != null)
                outState.PutIntArray("scrollSettingsPosition", new int[]{
                    _scrollViewAppSettings.ScrollX, _scrollViewAppSettings.ScrollY
                });

        }

        /// <summary>
        /// Disposing each Java wrapper releases its managed handle to the native view. Because the
        /// instance is retained, the same fields are refilled when OnCreateView runs again.
        /// </summary>
        public override void OnDestroyView()
        {
            // The base method runs first, and only then are the views this fragment cached
            // disposed.
            base.OnDestroyView();

            // Disposing the root wrapper does not dispose the child wrappers, so each child field
            // is disposed on its own below.
            _mainView.Dispose();
            _mainView = null;

            //Labels
            _settingsHeading.Dispose();
            _settingsHeading = null;
            _userHeading.Dispose();
            _userHeading = null;
            _textDashBoardSettings.Dispose();
            _textDashBoardSettings = null;
            _textUserSettings.Dispose();
            _textUserSettings = null;
            _systemHeading.Dispose();
            _systemHeading = null;
            _settingsCarText.Dispose();
            _settingsCarText = null;
            _textSensorsSettings.Dispose();
            _textSensorsSettings = null;
            _textWarningSettings.Dispose();
            _textWarningSettings = null;
            _textUnitsSettings.Dispose();
            _textUnitsSettings = null;
            _textConnectionsSettings.Dispose();
            _textConnectionsSettings = null;
            _textSelmeliaBoxSettings.Dispose();
            _textSelmeliaBoxSettings = null;
            _displayHeading.Dispose();
            _displayHeading = null;
            _textDisplaySettings.Dispose();
            _textDisplaySettings = null;
            _systemStatusHeading.Dispose();
            _systemStatusHeading = null;
            _textSystemStatusSettings.Dispose();
            _textSystemStatusSettings = null;
            _communityHeading.Dispose();
            _communityHeading = null;
            _textCommunitySettings.Dispose();
            _textCommunitySettings = null;
            _helpAndContactHeading.Dispose();
            _helpAndContactHeading = null;
            _textHelpAndContactSettings.Dispose();
            _textHelpAndContactSettings = null;
            _privacyHeading.Dispose();
            _privacyHeading = null;
            _textPrivacySettings.Dispose();
            _textPrivacySettings = null;

            //Cards
            _dashBoardSettingsBar.Dispose();
            _dashBoardSettingsBar = null;
            _carSettingsBar.Dispose();
            _carSettingsBar = null;
            _userSettingsBar.Dispose();
            _userSettingsBar = null;
            _sensorSettingsBar.Dispose();
            _sensorSettingsBar = null;
            _warningSettingsBar.Dispose();
            _warningSettingsBar = null;
            _connectionsSettingsBar.Dispose();
            _connectionsSettingsBar = null;
            _unitSettingsBar.Dispose();
            _unitSettingsBar = null;
            _boxSettingsBar.Dispose();
            _boxSettingsBar = null;
            _viewSettingsBar.Dispose();
            _viewSettingsBar = null;
            _systemStatusSettingsBar.Dispose();
            _systemStatusSettingsBar = null;
            _communitySettingsBar.Dispose();
            _communitySettingsBar = null;
            _helpAndContactSettingsBar.Dispose();
            _helpAndContactSettingsBar = null;
            _privacySettingsBar.Dispose();
            _privacySettingsBar = null;

            //misc
            _scrollViewAppSettings.Dispose();
            _scrollViewAppSettings = null;
        }
    }
}
