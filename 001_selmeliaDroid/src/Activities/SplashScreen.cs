using Android.App;
using MvvmCross.Droid.Support.V7.AppCompat;
using selmelia.Core;

namespace selmelia.Droid.Activities
{
    /// <summary>
    /// The launcher: runs Setup and starts the app, whose start screen (InitialView) replaces this one.
    /// </summary>
    [Activity(MainLauncher = true, NoHistory = true, Theme = "@style/selmelia_theme")]
    public class SplashScreen : MvxSplashScreenAppCompatActivity<Setup, App>
    {
    }
}
