/*
 * Sets up a full-screen login screen: keeps the display on, sizes a top strip to the screen width,
 * picks a background gradient by orientation and lets content draw under a transparent status bar.
 * The view model binding comes from BaseActivity. The back button is ignored unless one of three
 * detail or settings fragments is attached.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using selmelia.Core.ViewModels;
using selmelia.Droid.Fragments;
using selmelia.Droid.Fragments.Settings;
using selmelia.Droid.Infrastructure;
using System;
using System.Linq;

namespace selmelia.Droid.Activities
{
    [Activity(Theme = "@style/selmelia_theme", NoHistory = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [InitActivityPresentation]
    public class LoginContentActivity : BaseActivity<LoginContentViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Keeps the screen from dimming or locking only while this window is visible.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            SetContentView(Resource.Layout.login);

            var linearLayout = FindViewById<LinearLayout>(Resource.Id.linearLayout);

            // Converts 28 dp to pixels, rounded up; for example, density 2.75 gives 77 px.
            var action_bar_height = (int)Math.Ceiling(28 * ApplicationContext.Resources.DisplayMetrics.Density);
            // Orientation and screen-size changes are declared as handled, so rotation does not
            // recreate the activity and this width is not recomputed here.
            linearLayout.LayoutParameters = new ConstraintLayout.LayoutParams(GetWidth(GetDisplayMetrics()), action_bar_height);


            var root = FindViewById<ConstraintLayout>(Resource.Id.root);
            // Chosen once from the orientation at creation time.
            root.SetBackgroundResource(Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait ? Resource.Drawable.backgroud_gradient_portrait : Resource.Drawable.backgroud_gradient_landscape);

            // LayoutStable with LayoutFullscreen lets the layout extend behind the status bar
            // without resizing when bars change.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            // SetStatusBarColor exists only from API 21, hence the version guard.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.SetStatusBarColor(Android.Graphics.Color.Transparent);
                Window.AddFlags(WindowManagerFlags.TranslucentStatus);
            }
        }

        private DisplayMetrics GetDisplayMetrics()
        {
            // GetSystemService returns a Java object, so JavaCast is needed to use it as
            // IWindowManager.
            var windowmanager = GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            DisplayMetrics metrics = new DisplayMetrics();
            windowmanager.DefaultDisplay.GetMetrics(metrics);
            return metrics;
        }

        private int GetWidth(DisplayMetrics displayMetrics)
        {
            return displayMetrics.WidthPixels;
        }

        // Back navigation is only allowed while one of these fragments is visible
        public override void OnBackPressed()
        {
            // Copies the list before iterating so the loop reads a fixed snapshot.
            var fragments = this.SupportFragmentManager.Fragments.ToList();
            foreach (var fragment in fragments)
            {
                // Exact type comparison, so subclasses of these fragments do not enable back
                // navigation.
                if (fragment.GetType() == typeof(VehicleDetailFragment) || fragment.GetType() == typeof(SensorSettingsDetailFragment) || fragment.GetType() == typeof(SettingsPrivacyDataProtectionFragment))
                {
                    base.OnBackPressed();
                    return;
                }
            }
        }

        protected override void OnDestroy()
        {
            Finish();
            base.OnDestroy();
        }
    }
}
