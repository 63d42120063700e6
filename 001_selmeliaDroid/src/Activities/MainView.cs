using System;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using selmelia.Core.ViewModels;

namespace selmelia.Droid.Activities
{
    /// <summary>
    /// Minimal declaration: the members the fragments and services use; the screen is built with the start issue.
    /// </summary>
    public class MainView : BaseActivity<MainViewModel>
    {
        public BottomNavigationView _bottomNavigationBar;
        public View _statusBarConnectButton;
        public View _statusBarConnectButtonBackground;
        public View _helpButtonLayout;
        public View _helpButtonBackground;

        public static Tuple<int, int> PortraitSize;
        public static Tuple<int, int> LandscapeSize;
        public static bool IsTablet;

        public bool IsBackButtonDisabled { get; set; }
    }
}
