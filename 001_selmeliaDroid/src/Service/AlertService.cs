/*
 * Shows Alert objects as Android dialogs, list dialogs, toasts or snackbars, posts local
 * notifications that use a chosen alarm ringtone, plays and stops those ringtones, and requests
 * location permission. The constructor loads the alarm ringtones once from a RingtoneManager
 * cursor into _soundInfos, keyed by title. GetUserRingTone turns a NotificationSound into a URI
 * and records its duration and channel names. SetBluetoothSpeaker routes sound to a connected
 * headset over SCO before a sound plays. SetAudioManagerModeToNormal undoes that routing, either
 * from the one-shot timer or from StopSound. Dialogs run on the UI thread of the current top
 * activity, and their results come back through TaskCompletionSource tasks.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using Java.Lang;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Resources;
using selmelia.Droid.Extensions;
using Xamarin.Essentials;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Timer = System.Timers.Timer;

namespace selmelia.Droid.Service
{
    public class AlertService : IAlertService
    {
        /// <summary>
        /// Held weakly so the service does not keep an activity alive; GetActivityOrNull yields
        /// null once the target is gone.
        /// </summary>
        private WeakReference<IMvxAndroidCurrentTopActivity> activityReference;

        /// <summary>
        /// Pairs a ringtone's file URL and cursor row with the NotificationSound shown to the user;
        /// the sound's key and display name are both the ringtone title.
        /// </summary>
        private class SoundInfo
        {
            public string SoundFileUrl { get; }
            public NotificationSound Sound { get; }
            public int Position { get; }

            public SoundInfo(string soundFileName, string soundFileUrl, int position)
            {
                SoundFileUrl = soundFileUrl;
                Position = position;
                Sound = new NotificationSound(soundFileName, soundFileName);
            }
        }

        /// <summary>
        /// Static and set from outside; it must be a view id in the current activity. While null,
        /// every notification-style alert falls back to a toast.
        /// </summary>
        public static int? SnackbarAnchorId { get; set; }

        /// <summary>
        /// One-shot timer (AutoReset is false) that restores audio routing once a notification
        /// sound has had time to play.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// Milliseconds of the last sound resolved by GetUserRingTone or
        /// NotificationSoundForKeyOrDefault, parsed from file metadata.
        /// </summary>
        private int _duration;
        private readonly AudioManager _audioManager;
        private int _volumeOld;
        private RingtoneManager _ringtoneManager;
        private ICursor _ringtoneCursor;
        /// <summary>
        /// _soundName is used as the notification channel id; _oldSoundName names the channel to
        /// delete before the next one is created.
        /// </summary>
        private string _soundName;
        private string _oldSoundName;
        private NotificationManager _notifyManager;
        private NotificationChannel _notificationChannel;
        private Ringtone _currentRingTone = null;
        /// <summary>
        /// Static, so it is shared by every instance; true while SCO was started, and then waits
        /// are lengthened.
        /// </summary>
        private static bool _isBluetoothScoActive = false;
        private Dictionary<string, SoundInfo> _soundInfos;
        private readonly MediaMetadataRetriever _mediaMetadataRetriever;

        /// <summary>
        /// The cursor must be taken before LoadSoundInfos reads it, and the timer is wired before
        /// any notification can start it.
        /// </summary>
        public AlertService(IMvxAndroidCurrentTopActivity currentTopActivity)
        {
            activityReference = new WeakReference<IMvxAndroidCurrentTopActivity>(currentTopActivity);
            _ringtoneManager = new RingtoneManager(Application.Context);
            // Alarm type fixes which cursor rows exist; the stored positions are later passed to
            // GetRingtoneUri and GetRingtone on this same manager.
            _ringtoneManager.SetType(RingtoneType.Alarm);
            _ringtoneCursor = _ringtoneManager.Cursor;
            _mediaMetadataRetriever = new MediaMetadataRetriever();
            _timer = new Timer();
            _timer.Elapsed += Timer_Elapsed;
            _timer.AutoReset = false;
            _timer.Enabled = false;
            _audioManager = (AudioManager)Application.Context.GetSystemService(Context.AudioService);
            LoadSoundInfos();
        }

        /// <summary>
        /// Sheet style reuses the dialog path; a style not matched by any case returns null rather
        /// than a task.
        /// </summary>
        public Task<TResult> Show<TResult>(Alert<TResult> alert, CancellationToken token = new CancellationToken())
        {
            switch (alert.Style)
            {
                case AlertStyle.Alert:
                    return ShowAlert(alert);
                case AlertStyle.Sheet:
                    return ShowSheet(alert);
                case AlertStyle.Notification:
                    return ShowNotification(alert);
            }

            return null;
        }

        /// <summary>
        /// GetUserRingTone runs first because it updates _soundName and _oldSoundName, which the
        /// channel code below relies on. Audio is routed before posting, and the timer started at
        /// the end restores it.
        /// </summary>
        public void ShowLocalNotification(string title, string message, NotificationSound sound)
        {
            var context = Application.Context;
            var intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            var soundUri = GetUserRingTone(sound);

            if (_notifyManager == null)
                _notifyManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            SetBluetoothSpeaker();

            // From Android O the sound belongs to the channel, and a channel's sound cannot change
            // after creation, so a fresh channel is made for each call.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Clear running app back stack
                intent.AddFlags(ActivityFlags.ClearTop);

                var importance = NotificationImportance.High;
                var att = new AudioAttributes.Builder()
                .SetUsage(AudioUsageKind.NotificationEvent)
                .SetContentType(AudioContentType.Sonification)
                .Build();

                // do this only if a channel alredy exists
                if (_notificationChannel != null && _notifyManager != null)
                    _notifyManager.DeleteNotificationChannel(_oldSoundName);

                // The channel id is the sound title. Example: first call with "Bell" creates
                // channel Bell with nothing deleted; a later call with "Chime" deletes Bell and
                // creates Chime; calling "Bell" twice deletes and recreates Bell.
                _notificationChannel = new NotificationChannel(_soundName, title, importance);
                _notificationChannel.Description = message;
                _notificationChannel.EnableVibration(true);
                _notificationChannel.SetSound(soundUri, att);
                _notifyManager?.CreateNotificationChannel(_notificationChannel);

                var builder = new NotificationCompat.Builder(context, _notificationChannel.Id);

                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                // UpdateCurrent keeps one pending intent for this request code and replaces its
                // extras on each call.
                var pendingIntent = PendingIntent.GetActivity(context, 1251, intent, PendingIntentFlags.UpdateCurrent);

                builder
                    .SetContentTitle(title)
                    .SetSmallIcon(GetNotificationIcon())
                    .SetContentText(message)
                    .SetAutoCancel(true)
                    .SetLargeIcon(BitmapFactory.DecodeResource(Android.Content.Res.Resources.System, Resource.Drawable.selmelia_notification_no_claim))
                    .SetBadgeIconType(Resource.Drawable.selmelia_notification_no_claim)
                    .SetContentIntent(pendingIntent)
                    .SetSound(soundUri);

                var notification = builder.Build();
                // A fixed id means each new notification replaces the previous one instead of
                // stacking.
                _notifyManager.Notify(0, notification);
            }
            else
            {
                // Before O there are no channels, so sound, vibration and lights are set on the
                // notification itself.
                intent.AddFlags(ActivityFlags.ClearTop);
                var pendingIntent = PendingIntent.GetActivity(context, 1251, intent, PendingIntentFlags.OneShot);

                // The vibration pattern starts with a 1000 ms wait, then alternates 1000 ms on and
                // 1000 ms off. The red light blinks 3000 ms on and 3000 ms off.
                var builder = new NotificationCompat.Builder(context)
                    .SetContentTitle(title)
                    .SetContentText(message)
                    .SetAutoCancel(true)
                    .SetColor(ContextCompat.GetColor(context, Resource.Color.selmelia))
                    .SetSound(soundUri)
                    .SetSmallIcon(GetNotificationIcon())
                    .SetContentIntent(pendingIntent)
                    // Vibration
                    .SetVibrate(new long[] { 1000, 1000, 1000, 1000, 1000 })
                    // Light
                    .SetLights(Color.Red, 3000, 3000)
                    .SetStyle(new NotificationCompat.BigTextStyle()
                        .SetBigContentTitle(title)
                        .BigText(message));

                _notifyManager.Notify(1251, builder.Build());
            }
            // The interval is whatever NotificationSoundForKeyOrDefault last set.
            _timer.Enabled = true;
            _timer.Start();
        }

        public bool IsAlertShown()
        {
            return false;
        }

        /// <summary>
        /// Runs on a System.Timers thread, not the UI thread, once the interval after a
        /// notification has passed.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            _timer.Enabled = false;
            SetAudioManagerModeToNormal();
        }

        /// <summary>
        /// Reverses SetBluetoothSpeaker: normal mode, SCO off, speakerphone on, and the music
        /// stream unmuted. API 23+ unmutes through AdjustStreamVolume, older versions through
        /// SetStreamMute.
        /// </summary>
        private void SetAudioManagerModeToNormal()
        {
            if (_audioManager == null)
            {
                return;
            }
            _audioManager.Mode = Mode.Normal;
            _audioManager.BluetoothScoOn = false;
            _audioManager.SpeakerphoneOn = true;
            _audioManager.StopBluetoothSco();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (_audioManager.IsStreamMute(Stream.Music))
                {
                    _audioManager.AdjustStreamVolume(Stream.Music, Adjust.Unmute, 0);
                }
                _ = _audioManager.IsStreamMute(Stream.Music);
            }
            else
            {
                if (_audioManager.IsStreamMute(Stream.Music))
                {
                    _audioManager.SetStreamMute(Stream.Music, false);
                }
            }
            _isBluetoothScoActive = false;
        }

        /// <summary>
        /// With no default Bluetooth adapter, the state is null and audio is left untouched.
        /// Otherwise SCO is reset first, so each call starts from speaker output.
        /// </summary>
        private void SetBluetoothSpeaker()
        {
            var btState = BluetoothAdapter.DefaultAdapter?.GetProfileConnectionState(ProfileType.Headset);

            if (btState == null)
            {
                return;
            }

            _audioManager.BluetoothScoOn = false;
            _audioManager.SpeakerphoneOn = true;
            _audioManager.StopBluetoothSco();

            // Example: headset connected and SCO usable off-call gives communication mode over
            // SCO, and on API 23+ the music stream is muted. A disconnected headset takes the else
            // branch, with normal mode on the speaker.
            if (btState == ProfileState.Connected && _audioManager.IsBluetoothScoAvailableOffCall)
            {
                _audioManager.Mode = Mode.InCommunication;
                _audioManager.BluetoothScoOn = true;
                _audioManager.SpeakerphoneOn = false;
                _audioManager.StartBluetoothSco();
                _isBluetoothScoActive = true;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    if (!_audioManager.IsStreamMute(Stream.Music))
                    {
                        _audioManager.AdjustStreamVolume(Stream.Music, Adjust.Mute, 0);
                    }
                }
                else
                {
                    if (_audioManager.IsStreamMute(Stream.Music))
                    {
                        _audioManager.SetStreamMute(Stream.Music, true);
                    }
                }
            }
            else
            {
                _audioManager.Mode = Mode.Normal;
                _isBluetoothScoActive = false;
            }
        }

        /// <summary>
        /// Below API 21 the no_claim drawable is used as the small icon; newer versions use the
        /// regular notification drawable.
        /// </summary>
        private int GetNotificationIcon()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                return Resource.Drawable.selmelia_notification_no_claim;
            }
            return Resource.Drawable.selmelia_notification;
        }

        /// <summary>
        /// The sound's row in the ringtone cursor is its RingtoneManager position. The
        /// previous name is kept so its notification channel can be deleted. _duration is in
        /// milliseconds, taken from the file's metadata.
        /// </summary>
        private global::Android.Net.Uri GetUserRingTone(NotificationSound sound)
        {
            // The loop index only walks the dictionary; the ringtone is fetched through the
            // SoundInfo's stored cursor Position.
            for (int i = 0; i < _soundInfos.Count; i++)
            {
                if (_soundInfos.ElementAt(i).Key == sound.Key)
                {
                    _oldSoundName = _soundName;
                    _soundName = sound.Key;
                    var soundUri = _ringtoneManager.GetRingtoneUri(_soundInfos.ElementAt(i).Value.Position);
                    _mediaMetadataRetriever.SetDataSource(Application.Context, soundUri);
                    // Duration metadata is a millisecond string, e.g. "2500" becomes 2500.
                    _duration = Integer.ParseInt(_mediaMetadataRetriever.ExtractMetadata(MetadataKey.Duration));
                    return soundUri;
                }
            }

            // For an unmatched key both names become "default" and the default notification sound
            // is used; _duration keeps its previous value.
            _soundName = _oldSoundName = "default";
            return RingtoneManager.GetDefaultUri(RingtoneType.Notification);
        }

        /// <summary>
        /// Without an activity it returns false. Otherwise it requests permission, and if that is
        /// denied it shows a permission alert. If the user accepts, StartCheckPermission runs,
        /// which on API 23+ calls back here, so the request repeats until permission is granted or
        /// the alert is declined.
        /// </summary>
        public async Task<bool> CheckLocationPermission()
        {
            if (GetActivityOrNull() == null)
                return false;

            return await CheckPermission<Permissions.LocationAlways>()
                || (await Mvx.IoCProvider.Resolve<IAlertService>()
                    .Show(Alert.CreatePermissionAlert(Strings.PermissionHead,
                        Strings.PermissionMessage))
                    && await StartCheckPermission());
        }

        public async Task<bool> StartCheckPermission()
        {
            // Below API 23 permissions are granted at install, so the answer is true without
            // asking.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true;

            return await CheckLocationPermission();
        }

        /// <summary>
        /// If TPermission is refused, LocationWhenInUse is requested whatever TPermission was;
        /// either grant yields true.
        /// </summary>
        private static async Task<bool> CheckPermission<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.RequestAsync<TPermission>();

            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// async void: empty text is ignored, and the caller cannot await or catch errors from
        /// Show. An alert with no actions takes the toast path.
        /// </summary>
        public async void ShowToast(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            await Show(Alert<bool>.CreateNotification(text));
        }

        /// <summary>
        /// For an empty or unknown key, the first entry of _soundInfos is used and the timer
        /// interval is its bare duration. For a known key the interval is padded: for example 2500
        /// ms becomes 3500 with SCO active and 3000 without. Both branches also shift _soundName
        /// and _oldSoundName through GetUserRingTone.
        /// </summary>
        public NotificationSound NotificationSoundForKeyOrDefault(string key)
        {
            if (string.IsNullOrEmpty(key) || !_soundInfos.TryGetValue(key, out SoundInfo soundInfo))
            {
                _mediaMetadataRetriever.SetDataSource(Application.Context, GetUserRingTone(_soundInfos.FirstOrDefault().Value.Sound));
                _timer.Interval = Integer.ParseInt(_mediaMetadataRetriever.ExtractMetadata(MetadataKey.Duration));
                return _soundInfos.FirstOrDefault().Value.Sound;
            }

            _mediaMetadataRetriever.SetDataSource(Application.Context, GetUserRingTone(soundInfo.Sound));

            _duration = Java.Lang.Integer.ParseInt(_mediaMetadataRetriever.ExtractMetadata(MetadataKey.Duration));
            _timer.Interval = _isBluetoothScoActive ? _duration + 1000 : _duration + 500;
            return soundInfo.Sound;
        }

        public List<NotificationSound> AvailableNotificationSounds()
        {
            // Builds a new list on each call, so callers may change it without touching
            // _soundInfos.
            return _soundInfos.Values.Select(s => s.Sound).ToList();
        }

        /// <summary>
        /// Null or unknown sounds and a missing activity return at once. When Do Not Disturb is on,
        /// nothing plays and the user is asked whether to open notification policy settings.
        /// Otherwise the ringtone plays, and the task completes after roughly its duration.
        /// </summary>
        public async Task PlaySound(NotificationSound sound)
        {
            if (sound == null || !_soundInfos.TryGetValue(sound.Key, out SoundInfo soundInfo))
                return;

            if (GetActivityOrNull() == null)
                return;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                int zenMode;
                try
                {
                    // A nonzero zen_mode is treated as Do Not Disturb; a failed read counts as
                    // off.
                    zenMode = Settings.Global.GetInt(GetActivityOrNull().ContentResolver, "zen_mode", 0);
                }
                catch (Java.Lang.Exception)
                {
                    zenMode = 0;
                }

                if (zenMode != 0)
                {
                    var alert = Alert.CreateYesNoAlert(Strings.DoNotDisturbModeHead, Strings.DoNotDisturbModeMessage);
                    if (!await Show(alert))
                        return;

                    Intent intent = new Intent("android.settings.NOTIFICATION_POLICY_ACCESS_SETTINGS");
                    // NewTask is needed because the activity is started from the application
                    // context rather than from an activity.
                    intent.SetFlags(ActivityFlags.NewTask);

                    Application.Context.StartActivity(intent);
                    return;
                }
            }
            SetBluetoothSpeaker();
            for (int i = 0; i < _soundInfos.Count; i++)
            {
                if (_soundInfos.ElementAt(i).Key.Equals(sound.Key))
                {
                    // The ringtone comes from the cursor position recorded when the sounds were
                    // loaded.
                    _currentRingTone = _ringtoneManager.GetRingtone(soundInfo.Position);
                    break;
                }
            }

            _volumeOld = _audioManager.GetStreamVolume(Stream.System);

            // If no ringtone could be obtained, nothing plays and audio stays routed as
            // SetBluetoothSpeaker left it until StopSound or the timer.
            if (_currentRingTone == null)
                return;

            if (!_currentRingTone.IsPlaying)
            {
                _currentRingTone.Play();
                // The wait uses _duration as last set by GetUserRingTone or
                // NotificationSoundForKeyOrDefault; PlaySound does not set it. It adds 500 ms
                // while SCO is active.
                await Task.Delay(TimeSpan.FromMilliseconds(_isBluetoothScoActive ? _duration + 500 : _duration));
            }
        }

        /// <summary>
        /// Stops the current ringtone and any ringtone the manager last handed out, then restores
        /// audio routing at once instead of waiting for the timer.
        /// </summary>
        public void StopSound()
        {
            _currentRingTone?.Stop();
            if (_ringtoneManager != null)
            {
                _ringtoneManager.StopPreviousRingtone = true;
                _ringtoneManager.InvokeStopPreviousRingtone();
            }

            SetAudioManagerModeToNormal();
        }

        /// <summary>
        /// Runs only once; later calls keep the first result. Columns 1 and 2 are read by position
        /// as title and URL. When a title appears twice, the first row is kept.
        /// </summary>
        private void LoadSoundInfos()
        {
            if (_soundInfos != null)
                return;

            var dictionary = new Dictionary<string, SoundInfo>();
            // With no cursor, the method returns before assigning, so _soundInfos stays null.
            if (_ringtoneCursor == null)
                return;

            var columnsName = _ringtoneCursor.GetColumnNames();

            for (var hasRow = _ringtoneCursor.MoveToFirst(); hasRow; hasRow = _ringtoneCursor.MoveToNext())
            {
                // A column index of -1 means the row lacks that column, and such rows are skipped.
                if (_ringtoneCursor.GetColumnIndex(columnsName[1]) != -1 && _ringtoneCursor.GetColumnIndex(columnsName[2]) != -1)
                {
                    var soundName = _ringtoneCursor.GetString(_ringtoneCursor.GetColumnIndex(columnsName[1]));
                    var soundFileUrl = _ringtoneCursor.GetString(_ringtoneCursor.GetColumnIndex(columnsName[2]));

                    if (!dictionary.ContainsKey(soundName))
                    {
                        // Cursor Position is the zero-based row, e.g. the third row stores 2,
                        // which GetRingtoneUri and GetRingtone accept.
                        dictionary.Add(soundName, new SoundInfo(soundName, soundFileUrl, _ringtoneCursor.Position));
                    }
                }
            }

            _soundInfos = dictionary;
        }

        /// <summary>
        /// Returns null when the weak reference was collected or the provider has no top activity.
        /// </summary>
        private Activity GetActivityOrNull()
        {
            activityReference.TryGetTarget(out var currentTopActivity);

            if (currentTopActivity == null)
                return null;

            return currentTopActivity.Activity;
        }

        /// <summary>
        /// Returns the default display's height in pixels.
        /// </summary>
        private int GetScreenSize()
        {
            var wm = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var displaymetrics = new DisplayMetrics();
            wm.DefaultDisplay.GetMetrics(displaymetrics);

            return displaymetrics.HeightPixels;
        }

        /// <summary>
        /// Builds a scrolling body with the message and one EditText per input, in Inputs order.
        /// The dialog is not cancelable, so the task completes only through a button or list item.
        /// With no activity it returns null.
        /// </summary>
        private Task<TResult> ShowAlert<TResult>(Alert<TResult> alert)
        {
            var context = GetActivityOrNull();
            if (context == null)
                return null;

            var tcs = new TaskCompletionSource<TResult>();

            var scrollView = new ScrollView(context);

            var layout = new LinearLayout(context)
            {
                Orientation = Orientation.Vertical
            };
            layout.SetPadding(30, 0, 30, 0);
            scrollView.AddView(layout);

            var message = new TextView(context);
            message.Text = alert.Message;
            message.SetPadding(0, 20, 0, 20);
            layout.AddView(message);

            foreach (var input in alert.Inputs)
            {
                var inputName = new EditText(context);
                inputName.Hint = input.Hint;
                inputName.Text = input.Text;
                inputName.InputType = input.KeyboardType.ToAndroidKeyboardType();
                layout.AddView(inputName);
            }

            var builder = new AlertDialog.Builder(context)
               .SetTitle(alert.Title)
               .SetCancelable(false);

            builder.SetView(scrollView);

            // A null Actions list makes both lifted comparisons false, so it falls to the single
            // OK button branch.
            if (alert.Actions?.Count > 0 && alert.Actions?.Count <= 2)
            {
                var posAction = alert.Actions[0];

                // Each button copies the typed text back into alert.Inputs before completing the
                // task, so callers can read Inputs after awaiting.
                builder.SetPositiveButton(posAction.Title, (sender, args) =>
                {
                    SetAlertInputText(layout, alert);
                    tcs.TrySetResult(posAction.Result);
                });

                if (alert.Actions.Count > 1)
                {
                    builder.SetNegativeButton(alert.Actions[1].Title, (sender, args) =>
                    {
                        SetAlertInputText(layout, alert);
                        tcs.TrySetResult(alert.Actions[1].Result);
                    });
                }

                if (alert.Actions.Count > 2)
                {
                    builder.SetNeutralButton(alert.Actions[2].Title, (sender, args) =>
                    {
                        SetAlertInputText(layout, alert);
                        tcs.TrySetResult(alert.Actions[2].Result);
                    });
                }

                // The dialog is built on the caller's thread but created and shown on the UI
                // thread, as Android requires.
                context.RunOnUiThread(() =>
                {
                    new Dialog(context);
                    builder.Create().Show();
                });
            }
            else if (alert.Actions?.Count > 2)
            {
                foreach (var action in alert.Actions)
                {
                    var textView = new TextView(context)
                    {
                        Text = action.Title
                    };

                    layout.AddView(textView);
                }

                // Titles and actions share an order, so a clicked list position indexes
                // alert.Actions directly. The ListView replaces the scroll view as the dialog's
                // content.
                var alertTitle = alert.Actions.Select(action => action.Title).ToArray();
                var results = alert.Actions.Select(action => action.Result).ToList();
                context.RunOnUiThread(() =>
                {
                    Dialog dialog = new Dialog(context);
                    ListView lv = new ListView(context);
                    lv.Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleListItem1, alertTitle);
                    lv.ItemClick += (sender, args) =>
                    {
                        tcs.SetResult(alert.Actions[args.Position].Result);
                        dialog.Dismiss();
                    };
                    builder.SetView(lv);
                    dialog = builder.Create();
                    dialog.Show();
                });
            }
            else
            {
                // With no actions, OK completes the task with default(TResult), e.g. false for
                // bool.
                builder.SetPositiveButton(Strings.Ok, (sender, args) =>
                {
                    tcs.SetResult(default);
                });

                context.RunOnUiThread(() =>
                {
                    new Dialog(context);
                    builder.Create().Show();
                });
            }


            return tcs.Task;
        }

        private Task<TResult> ShowSheet<TResult>(Alert<TResult> alert)
        {
            return ShowAlert(alert);
        }

        private Task<TResult> ShowNotification<TResult>(Alert<TResult> alert)
        {
            // With no activity nothing is shown and the task completes at once, as after a toast.
            var context = GetActivityOrNull();
            if (context == null)
                return Task.FromResult(default(TResult));

            Task<TResult> task;
            // With no actions or no anchor, a toast is shown. Otherwise an indefinite snackbar
            // offers only the first action.
            if (alert.Actions == null || alert.Actions.Count == 0 || SnackbarAnchorId == null)
            {
                context.RunOnUiThread(() =>
                {
                    var toast = Toast.MakeText(context, alert.Message, ToastLength.Long);
                    toast.View.SetBackgroundResource(Resource.Drawable.selmelia_layout_toast_background);
                    var textView = (TextView)toast.View.FindViewById(Android.Resource.Id.Message);
                    textView.SetTextColor(new Color(Resource.Color.selmelia));
                    toast.Show();
                });
                // The toast path completes with default(TResult) at once and does not wait for the
                // toast to close.
                task = Task.Run(() => (default(TResult)));
            }
            else
            {
                var tcs = new TaskCompletionSource<TResult>();
                // The snackbar stays until its action is tapped, so the task completes only then.
                var snackbar = Snackbar.Make(context.FindViewById(SnackbarAnchorId.Value), alert.Message, Snackbar.LengthIndefinite);
                snackbar.SetAction(alert.Actions[0].Title, view =>
                {
                    tcs.SetResult(alert.Actions[0].Result);
                    snackbar.Dismiss();
                });
                snackbar.Show();
                task = tcs.Task;
            }

            return task;
        }

        /// <summary>
        /// Child 0 is the message TextView and children 1 onward are the EditTexts in Inputs order.
        /// Example: with two inputs, children 1 and 2 fill Inputs[0] and Inputs[1].
        /// </summary>
        private void SetAlertInputText<TResult>(LinearLayout layout, Alert<TResult> alert)
        {
            for (int i = 1; i < layout.ChildCount; i++)
            {
                var editText = (EditText)layout.GetChildAt(i);
                alert.Inputs[i - 1].Text = editText.Text;
            }
        }
    }
}
