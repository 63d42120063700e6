/*
 * Provides an abstract MvvmCross activity base that tracks whether the app is in the background,
 * keeps the current-activity plugin pointed at the live activity, and listens for Bluetooth
 * pairing and bond-state broadcasts while the activity is visible. OnCreate initializes
 * Xamarin.Essentials and registers a lifecycle callback object. OnStart creates the two receivers,
 * OnResume registers them and OnPause unregisters them, so they are registered only between a
 * resume and the next pause. A flag set in OnPause makes the next OnResume publish an
 * AppOnActivatedMessage, but only when a messenger can be resolved.
 */
using System;
using Android.App;
using selmelia.Core.Messages;
using selmelia.Droid.BroadcastReceiver;
using selmelia.Droid.Service;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Application = Android.App.Application;
using Bundle = Android.OS.Bundle;

namespace selmelia.Droid.Activities
{
    public abstract class BaseActivity<T> : MvxAppCompatActivity<T> where T : Core.ViewModels.BaseViewModel
    {
        public BaseActivity()
        {
        }

        public BaseActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        /// <summary>
        /// Holds no state of its own. It sets the shared DeviceService background flag on pause,
        /// resume and a UiHidden trim, and points the current-activity plugin at the most recently
        /// created, started or resumed activity.
        /// </summary>
        private class LifeCycleCallbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks,
            global::Android.Content.IComponentCallbacks2
        {
            public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            }

            public void OnActivityDestroyed(Activity activity)
            {
            }

            public void OnActivityPaused(Activity activity)
            {
                DeviceService.Shared.IsInBackground = true;
            }

            public void OnActivityResumed(Activity activity)
            {
                DeviceService.Shared.IsInBackground = false;
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }

            public void OnActivityStarted(Activity activity)
            {
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            }

            public void OnActivityStopped(Activity activity)
            {
            }

            public void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
            {
            }

            public void OnLowMemory()
            {
            }

            public void OnTrimMemory([global::Android.Runtime.GeneratedEnum] global::Android.Content.TrimMemory level)
            {
                // UiHidden is the trim level Android reports when the app's UI is no longer
                // visible, so the app is marked as in the background even if no pause callback has
                // run.
                if (level == global::Android.Content.TrimMemory.UiHidden)
                {
                    DeviceService.Shared.IsInBackground = true;
                }
            }
        }


        #region Monitorings

        BroadCastReceiverPin _broadCastReceiverPin;
        BondStatusBroadcastReceiver _bondStatusBroadcastReceiver;
        /// <summary>
        /// Set in OnPause and cleared in OnResume, so a resume after a pause publishes the
        /// activation message, but the first resume after creation does not.
        /// </summary>
        bool _notInForeground;

        #endregion

        #region Android Lifecycle

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Platform.Init(this, bundle);

            // One instance receives both the application's activity lifecycle events and this
            // activity's component callbacks, which include the memory trim notifications.
            var lifecycleCallbacks = new LifeCycleCallbacks();
            RegisterComponentCallbacks(lifecycleCallbacks);
            Application.RegisterActivityLifecycleCallbacks(lifecycleCallbacks);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // New receiver instances are created on each start and replace any from an earlier
            // start. OnResume and OnPause must register and unregister these same instances.
            _broadCastReceiverPin = new BroadCastReceiverPin();
            _bondStatusBroadcastReceiver = new BondStatusBroadcastReceiver();
        }

        protected override void OnResume()
        {
            base.OnResume();

            RegisterReceiver(_broadCastReceiverPin,
                new global::Android.Content.IntentFilter("android.bluetooth.device.action.PAIRING_REQUEST"));

            RegisterReceiver(_bondStatusBroadcastReceiver,
                new global::Android.Content.IntentFilter("android.bluetooth.device.action.BOND_STATE_CHANGED"));

            _bondStatusBroadcastReceiver.BondStateChanged += BondStatusBroadcastReceiverOnBondStateChanged;

            if (_notInForeground)
            {
                _notInForeground = false;

                // When no messenger is registered, the message is skipped. The flag has already
                // been cleared, so the message is not retried on a later resume.
                if (!Mvx.IoCProvider.CanResolve<IMvxMessenger>())
                {
                    return;
                }

                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new AppOnActivatedMessage(this));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void BondStatusBroadcastReceiverOnBondStateChanged(object sender,
            Plugin.BLE.Abstractions.EventArgs.DeviceBondStateChangedEventArgs e)
        {
        }

        protected override void OnPause()
        {
            base.OnPause();

            _notInForeground = true;

            // Pairs with the registrations in OnResume. Android throws when asked to unregister a
            // receiver that is not registered, so the two calls must stay balanced.
            UnregisterReceiver(_broadCastReceiverPin);
            UnregisterReceiver(_bondStatusBroadcastReceiver);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            global::Android.Content.PM.Permission[] grantResults)
        {
            // Passes the results to Xamarin.Essentials first so its pending permission requests
            // complete, then lets the base activity handle them.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        #endregion
    }
}
