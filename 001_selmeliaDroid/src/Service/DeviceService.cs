/*
 * Android implementation of IDeviceService. It reports platform and version data from Build and
 * the PackageManager, and opens the Play Store listing. It checks whether the GPS provider is on
 * and prompts the user to turn it on. It shows or hides MainView's bottom navigation bar through
 * the current top activity. The activity tracker is held weakly and looked up on each call. The
 * other members read from the application context, which needs no activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Provider;
using selmelia.Core.API.Models;
using selmelia.Core.Model;
using selmelia.Core.Services;
using selmelia.Droid.Activities;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace selmelia.Droid.Service
{
    public class DeviceService : IDeviceService
    {
        private WeakReference<IMvxAndroidCurrentTopActivity> _activityReference;

        /// <summary>
        /// The tracker is kept in a weak reference, so GetActivityOrNull yields null once the
        /// tracker has been collected; every caller must handle that null.
        /// </summary>
        public DeviceService(IMvxAndroidCurrentTopActivity currentTopActivity) => _activityReference = new WeakReference<IMvxAndroidCurrentTopActivity>(currentTopActivity);
        private Activity GetActivityOrNull()
        {
            _activityReference.TryGetTarget(out IMvxAndroidCurrentTopActivity currentTopActivity);
            return currentTopActivity?.Activity;
        }
        public void ShowBottomNavigation(bool visible)
        {
            // Does nothing when there is no top activity or when it is not a MainView.
            var currentActivity = GetActivityOrNull() as MainView;
            if (currentActivity == null) return;
            currentActivity._bottomNavigationBar.Visibility = visible ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            // The same flag that drives the bar's visibility is stored as IsBackButtonDisabled, so
            // both change together.
            currentActivity.IsBackButtonDisabled = visible;
        }

        /// <summary>
        /// Resolves from the IoC container on every access, and the cast throws if another
        /// IDeviceService implementation is registered.
        /// </summary>
        public static DeviceService Shared { get => (DeviceService)Mvx.IoCProvider.Resolve<IDeviceService>(); }
        public Core.API.Models.Platform Platform
        {
            get
            {
                return Core.API.Models.Platform.Android;
            }
        }

        /// <summary>
        /// SdkInt's numeric API level is used as the major part, with 0 as the minor part.
        /// </summary>
        public Version CurrentBsVersion
        {
            get
            {
                // For example, API level 29 gives Version 29.0, so comparisons can only tell API
                // levels apart.
                var result = (int)Build.VERSION.SdkInt;
                var version = new Version(result, 0);
                return version;
            }
        }
            

        public bool IsInBackground { get; set; }

        public int CurrentBuild
        {
            get
            {
                var context = global::Android.App.Application.Context;
                var packageManager = context.ApplicationContext.PackageManager;
                var packageName = context.ApplicationContext.PackageName;

                // Flag 0 asks for no extra package details; only the version code of the installed
                // package is read.
                return packageManager.GetPackageInfo(packageName, 0).VersionCode;
            }
        }

        public string Version
        {
            get
            {
                var context = Android.App.Application.Context;
                var pInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                var name = pInfo.VersionName;
                var code = pInfo.VersionCode;
                // For example, version name 1.2 with code 15 yields "1.2 - 15".
                return $"{name} - {code}";
            }
        }

        public string LogsFolderPath
        {
            get
            {
                // Only the path is built; no directory is created here.
                return Path.Combine(FileSystem.AppDataDirectory, "Logs");
            }
        }

        public bool CanShowAppInStore => true;

        public void ShowAppInStore()
        {
            var packageName = Android.App.Application.Context.PackageName;
            try
            {
                // The market: scheme is tried first. If no installed app handles it, StartActivity
                // throws ActivityNotFoundException and the web URL below is opened instead.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName));
                // NewTask is needed because the activity is started from the application context
                // rather than from an activity.
                intent.SetFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName));
                intent.SetFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }

        /// <summary>
        /// Both push checks always report true without asking the system.
        /// </summary>
        public Task<bool> IsPushGranted() => Task.FromResult(true);
        public Task<bool> TryActivatePush() => Task.FromResult(true);
        public bool IsMainLocationPermissionEnabled()
        {
            var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            // Only checks that the GPS provider is switched on, not whether location permission is
            // granted.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                // The prompt runs without being awaited, so false is returned at once while the
                // dialog is still open.
                BuildAlertMessageNoGps(); 
                return false;
            }
            return true;
        }

        async void BuildAlertMessageNoGps()
        {
            var alert = Core.Alerts.Alert<bool>.CreateAlert(
                title: Core.Resources.Strings.GpsActivateHeading,
                message: Core.Resources.Strings.GpsActivateMessage,
                actions: new System.Collections.Generic.List<Core.Alerts.AlertAction<bool>>{
                    new Core.Alerts.AlertAction<bool>( Core.Resources.Strings.AlertNo, Core.Alerts.AlertActionStyle.Cancel, false),
                    new Core.Alerts.AlertAction<bool>( Core.Resources.Strings.AlertYes, Core.Alerts.AlertActionStyle.Default, true),
            });
            // The result is true only when the Yes action is chosen, since that action carries
            // true and No carries false.
            var result = await Mvx.IoCProvider.Resolve<Core.Alerts.Contracts.IAlertService>().Show<bool>(alert);
            if (result)
            {
                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                intent.SetFlags(ActivityFlags.NewTask);
                // Opens the system location settings screen; NewTask is again needed for the
                // application context.
                Android.App.Application.Context.StartActivity(intent);

            }
        }

    }
}
