/*
 * Two Firebase messaging services handle incoming push messages on different intent filters. The
 * first reads the title, body and tag of a message's notification part and posts a system
 * notification. On Android O and later it first registers a high-importance channel. Tapping that
 * notification relaunches the app. The second posts nothing. It starts the active-alarm check
 * through IGtaService, but only when the notification's tag is "gta" and MainView is the top
 * activity. In both services the fields are filled per message and read right after.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using MvvmCross;
using MvvmCross.Logging;
using System;
using Xamarin.Essentials;
using static Android.Content.Res.Resources;
using selmelia.Core.Alerts;
using MvvmCross.Commands;
using selmelia.Core.ViewModels;
using MvvmCross.Platforms.Android;
using selmelia.Droid.Activities;
using MvvmCross.ViewModels;
using Java.Lang;
using Java.IO;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.Model;

namespace selmelia.Droid.Service
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.RECEIVE" })]
    public class SelmeliaFirebaseMessagingService : FirebaseMessagingService
    {
        const string Tag = "SelmeliaFirebaseMessagingService";
        string _title;
        string _message;
        string _tag;

        // GetNotification is null for data-only messages, so those are skipped here. The fields
        // are overwritten per message and read immediately after.
        public override void OnMessageReceived(RemoteMessage message)
        {
            var notification = message.GetNotification();
            if (notification == null)
            {
                return;
            }
            _title = notification.Title;
            _message = notification.Body;
            _tag = notification.Tag;

            Core.App.Log.Trace("Push notification with tag: " + _tag);

            CreateNotificationChannel();
        }
        void CreateNotificationChannel()
        {
            var apiLevel = Android.OS.Build.VERSION.SdkInt;
            Context context = global::Android.App.Application.Context;

            // The app's launch intent with ClearTop makes a tap bring the existing task to its
            // root activity instead of stacking a new copy.
            Intent intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            intent.AddFlags(ActivityFlags.ClearTop);


            // Request code 0 and OneShot mean the pending intent can be used for a single tap.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);
            // The channel id must match the one registered below, or the notification is not shown
            // on O and later.
            var notificationBuilder = new NotificationCompat.Builder(this, "com.selmelia")
                        .SetSmallIcon(GetNotificationIcon())
                        .SetLargeIcon(BitmapFactory.DecodeResource(Android.Content.Res.Resources.System, Droid.Resource.Drawable.selmeliaLogoNotifactionLarge))
                        .SetContentTitle(_title)
                        .SetContentText(_message)
                        .SetAutoCancel(true)
                        .SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 })
                        .SetLights((int)Android.Graphics.Color.Red, 3000, 3000)
                        .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                        .SetContentIntent(pendingIntent);
            // Priority 1 is the high priority level, which only applies before O; from O on, the
            // channel importance decides instead.
            notificationBuilder.SetPriority(1);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);

            // From O on, the channel's vibration, lights and sound take the place of the builder's
            // settings.
            if (apiLevel >= BuildVersionCodes.O)
            {
                AudioAttributes audioAttributes = new AudioAttributes.Builder()
                    .SetUsage(AudioUsageKind.Notification)
                    .SetContentType(AudioContentType.Speech)
                    .Build();

                NotificationChannel notificationChannelWithFrequency = new NotificationChannel("com.selmelia", "selmelia", NotificationImportance.High);
                notificationChannelWithFrequency.SetVibrationPattern(new long[] { 0L, 1000L, 500L, 1000L });
                notificationChannelWithFrequency.EnableVibration(true);
                notificationChannelWithFrequency.EnableLights(true);
                notificationChannelWithFrequency.LightColor = (int)Android.Graphics.Color.Red;
                notificationChannelWithFrequency.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), audioAttributes);
                if (notificationManager != null)
                {
                    // Registering a channel that already exists does not replace its settings, so
                    // calling this for every message is harmless.
                    notificationManager.CreateNotificationChannel(notificationChannelWithFrequency);
                }
            }

            if (notificationManager != null)
            {
                // The fixed id 0 makes each new message replace the previous notification instead
                // of adding another.
                notificationManager.Notify(0, notificationBuilder.Build());
            }
        }

        private int GetNotificationIcon()
        {
            // Below Lollipop the large logo is used as the small icon; from Lollipop on the small
            // logo is used.
            return global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Lollipop ? Droid.Resource.Drawable.selmeliaLogoNotifactionLarge : Droid.Resource.Drawable.selmeliaLogoNotificationSmall;
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class InAppSelmeliaFirebaseMessagingService : FirebaseMessagingService
    {
        const string Tag = "InAppSelmeliaFirebaseMessagingService";
        string _title;
        string _message;
        string _tag;
        // The notification tag that triggers the alarm check.
        const string TAG = "gta";
        public InAppSelmeliaFirebaseMessagingService() { }

        public override void OnMessageReceived(RemoteMessage message)
        {
            var notification = message.GetNotification();
            // Data-only messages have no notification part, leaving _tag null, so the tag test
            // below fails and nothing happens.
            _title = notification?.Title;
            _message = notification?.Body;
            _tag = notification?.Tag;
            var topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            

            // False if no activity is on top, because Activity is null while the app is
            // backgrounded.
            bool topIsMainView = topActivity.Activity?.GetType() == typeof(MainView);

            if(TAG.Equals(_tag) && topIsMainView)
            {
                StartCheckActiveAlarms();
            }
        }

        private async void StartCheckActiveAlarms()
        {
            // Delegates to IGtaService resolved from the IoC container; this class does no other
            // work.
            Mvx.IoCProvider.Resolve<IGtaService>().StartCheckActiveAlarms();
        }
    }
}
