/*
 * Sets up the main activity. The bottom navigation, connect button and help button are bound to
 * MainViewModel commands, and a global layout listener watches the fragment frame. When a layout
 * pass gives the frame a new size for the current orientation, that size goes into the static
 * PortraitSize or LandscapeSize, IsTablet is recomputed and an OnGlobalLayoutSizeMessage is
 * published. The listener is attached in OnCreate and removed in OnDestroy.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using MvvmCross.Binding.BindingContext;
using selmelia.Core;
using selmelia.Core.Messages;
using selmelia.Core.ViewModels;
using selmelia.Droid.Bindings;
using selmelia.Droid.Events;
using selmelia.Droid.Infrastructure;
using selmelia.Droid.Service;
using Orientation = Android.Content.Res.Orientation;

namespace selmelia.Droid.Activities
{
    /// <summary>
    /// The main screen: tabs Live, Diagram, Map and Settings in the bottom navigation, the connect and help buttons;
    /// its fragments are shown in BottomSheetLayout, help in frame_help.
    /// </summary>
    [Activity(Theme = "@style/selmelia_theme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [ActivityPresentation]
    public class MainView : BaseActivity<MainViewModel>
    {
        public BottomNavigationView _bottomNavigationBar;
        public View _statusBarConnectButton;
        public View _statusBarConnectButtonBackground;
        public View _helpButtonLayout;
        public View _helpButtonBackground;

        // Size of the fragment frame per orientation; -1 until a layout pass has measured it.
        public static Tuple<int, int> PortraitSize = Tuple.Create(-1, -1);
        public static Tuple<int, int> LandscapeSize = Tuple.Create(-1, -1);
        public static bool IsTablet;

        public bool IsBackButtonDisabled { get; set; }

        private View _content;
        private LayoutListener _layoutListener;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.MainView);

            _bottomNavigationBar = FindViewById<BottomNavigationView>(Resource.Id.navigation);
            _bottomNavigationBar.InflateMenu(Resource.Menu.navigation);
            _statusBarConnectButton = FindViewById(Resource.Id.statusBarConnectButton);
            _statusBarConnectButtonBackground = FindViewById(Resource.Id.statusBarConnectButtonBackground);
            _helpButtonLayout = FindViewById(Resource.Id.helpButtonLayout);
            _helpButtonBackground = FindViewById(Resource.Id.helpButtonBackground);
            AlertService.SnackbarAnchorId = Resource.Id.BottomSheetLayout;

            var set = this.CreateBindingSet<MainView, MainViewModel>();
            // The menu was inflated just above. The binding turns the selected item's menu
            // position into a tab id, so the order of the menu decides which tab each item opens.
            set.Bind(_bottomNavigationBar).For("BottomNavigationSelectedBindingKey").To(vm => vm.BottomNavigationItemSelectedCommand);
            set.Bind(_statusBarConnectButton).For(BindingNames.Click).To(vm => vm.SearchAndConnectCommand);
            set.Bind(_helpButtonLayout).For(BindingNames.Click).To(vm => vm.ShowHelpCommand);
            set.Apply();

            // The fragments wait for the measured frame (OnGlobalLayoutSizeMessage) before they lay out their instruments.
            _content = FindViewById(Resource.Id.BottomSheetLayout);
            _layoutListener = new LayoutListener();
            _layoutListener.Layout += OnContentLayout;
            _content.ViewTreeObserver.AddOnGlobalLayoutListener(_layoutListener);

            // The live tab is the first screen.
            if (bundle == null)
            {
                // Orientation and screen size changes don't recreate the activity (see
                // ConfigurationChanges). A non-null bundle therefore means a restore from saved
                // state, and no tab is shown here in that case.
                ViewModel.ShowTab("live");
            }
        }

        private void OnContentLayout(object sender, EventArgs e)
        {
            // Before the first measure the frame reports 0. Such passes are ignored, so the stored
            // -1 stays until a real size exists.
            if (_content.Width <= 0 || _content.Height <= 0)
                return;

            var size = Tuple.Create(_content.Width, _content.Height);
            var orientation = Resources.Configuration.Orientation;
            // Tuple equality compares both values. A stored (1080, 1794) matches a new (1080,
            // 1794), so nothing is published. The initial (-1, -1) never matches, so the first
            // measured pass in each orientation always publishes.
            if (size.Equals(orientation == Orientation.Portrait ? PortraitSize : LandscapeSize))
                return;

            if (orientation == Orientation.Portrait)
                PortraitSize = size;
            else
                LandscapeSize = size;

            var metrics = Resources.DisplayMetrics;
            // Width and height are in pixels and Density is pixels per dp, so this is the shorter
            // side in dp. For example, 1200 x 1920 px at density 2.0 gives 600, which counts as a
            // tablet.
            IsTablet = Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density >= 600;
            App.Messenger.Publish(new OnGlobalLayoutSizeMessage(this, (int)orientation));
        }

        // Screens that must be left through their own buttons switch back off (DeviceService.ShowBottomNavigation).
        public override void OnBackPressed()
        {
            if (IsBackButtonDisabled)
                return;

            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            // The null check covers a destroy that happens before _content was found. Removing the
            // listener stops later layout passes from calling into this destroyed activity.
            _content?.ViewTreeObserver.RemoveOnGlobalLayoutListener(_layoutListener);
            base.OnDestroy();
        }
    }
}
