// Stand-in for Mono.Android's Android.App, Android.Content, Android.OS: plain declarations, no Android runtime behind them; an activity steps through its lifecycle when told (as the system would, telling the registered lifecycle callbacks) and gives a plain view per id; posted notifications are kept.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio", InputMethodService = "input_method", LayoutInflaterService = "layout_inflater",
            LocationService = "location", NotificationService = "notification", WindowService = "window";
        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// An activity or service here answers with itself, whereas Android gives the single
        /// application context.
        /// </summary>
        public virtual Context ApplicationContext => this;
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual Resources Resources { get; } = new Resources();
        public virtual PackageManager PackageManager { get; } = new PackageManager();
        public virtual string PackageName => "selmelia.droid";
        /// <summary>
        /// Each call builds a fresh manager, where Android hands back the same service object for a
        /// context; an unknown name gives null in both.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            AudioService => new Android.Media.AudioManager(), InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            LayoutInflaterService => new LayoutInflater(), LocationService => new Android.Locations.LocationManager(),
            NotificationService => new Android.App.NotificationManager(), WindowService => new Android.App.Activity.WindowManagerImpl(), _ => null
        };
        /// <summary>
        /// Points under the process's temp folder and creates nothing, unlike Android, which
        /// returns the app's own external directory and creates it.
        /// </summary>
        public virtual Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), type ?? ""));
        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }
        public virtual TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new TypedArray();
        /// <summary>The intent last started, as the system would receive it (a caller can look at it).</summary>
        public static Intent LastStarted { get; private set; }
        public virtual void StartActivity(Intent intent) => LastStarted = intent;
        public void StartActivity(Type type) { }
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => null;
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) { }
        public virtual void RegisterComponentCallbacks(IComponentCallbacks callback) { }
    }
    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    public class ContentResolver : Java.Lang.Object { }
    public interface IComponentCallbacks : IJavaObject { void OnConfigurationChanged(Configuration newConfig); void OnLowMemory(); }
    public interface IComponentCallbacks2 : IComponentCallbacks { void OnTrimMemory(TrimMemory level); }
    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2, SingleTop = 0x20000000, NewTask = 0x10000000, ClearTop = 0x4000000, ClearTask = 0x8000, TaskOnHome = 0x4000 }
    public class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL", ActionSendMultiple = "android.intent.action.SEND_MULTIPLE", ActionView = "android.intent.action.VIEW",
            ExtraEmail = "android.intent.extra.EMAIL", ExtraStream = "android.intent.extra.STREAM", ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT";
        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>
        /// Gives back the target itself, unlike Android, which wraps it in a new chooser intent
        /// that carries the title.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) => this;
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, string[] value) { Extras[name] = value; return this; }
        /// <summary>
        /// Int, bool and parcelable extras are dropped here, so only string and string-array extras
        /// show up in Extras.
        /// </summary>
        public Intent PutExtra(string name, int value) => this;
        public Intent PutExtra(string name, bool value) => this;
        public Intent PutExtra(string name, IParcelable value) => this;
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => this;
        public Java.Lang.Object GetParcelableExtra(string name) => null;
    }
    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter() { }
        public IntentFilter(string action) { }
    }
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { public bool Enabled { get; set; } }
    public class ActivityNotFoundException : Java.Lang.RuntimeException { }
    public interface IDialogInterface : IJavaObject { void Cancel(); void Dismiss(); }
    public class DialogClickEventArgs : EventArgs { public int Which { get; } }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo();
        /// <summary>
        /// Any package name gets a view intent here, whereas Android gives null for a package with
        /// no launcher activity.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => new Intent(Intent.ActionView);
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
    }
    public class PackageInfo : Java.Lang.Object { public string VersionName { get; set; } = "1.0"; public int VersionCode { get; set; } = 1; }
    [Flags] public enum PackageInfoFlags { None = 0, MetaData = 128, MatchDefaultOnly = 65536 }
    public class ResolveInfo : Java.Lang.Object { public ActivityInfo ActivityInfo { get; set; } }
    public class ActivityInfo : Java.Lang.Object { public string PackageName { get; set; } }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, KeyboardHidden = 32, Keyboard = 16 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4, FullSensor = 10, Locked = 14 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }
    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public float GetDimension(int id) => 0;
        // Looks the name up in the app's generated Resource class, as Android does in R.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (assembly.GetType(defPackage + ".Resource+" + defType, false, true)?.GetField(name)?.GetValue(null) is int id)
                    return id;
            return 0;
        }
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => new Android.Graphics.Drawables.Drawable();
        public Android.Graphics.Color GetColor(int id) => default;
    }
    public class TypedArray : Java.Lang.Object
    {
        public int GetInt(int index, int defValue) => defValue;
        public void Recycle() { }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutIntArray(string key, int[] value) => _values[key] = value;
        /// <summary>
        /// A value stored under the key with another type throws an invalid-cast exception here,
        /// whereas Android's Bundle logs a warning and returns null, or 0 for GetFloat.
        /// </summary>
        public int[] GetIntArray(string key) => _values.TryGetValue(key, out var v) ? (int[])v : null;
        public float GetFloat(string key) => _values.TryGetValue(key, out var v) ? (float)v : 0;
    }
    public interface IParcelable : IJavaObject { }
    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
        }
    }
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
    public abstract class AsyncTask : Java.Lang.Object
    {
        protected virtual void OnPreExecute() { }
        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPostExecute(Java.Lang.Object result) { }
        /// <summary>
        /// OnPreExecute, DoInBackground and OnPostExecute are never called, unlike Android, which
        /// runs them.
        /// </summary>
        public AsyncTask Execute(params Java.Lang.Object[] @params) => this;
    }
    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        /// <summary>
        /// Runs the action at once on the calling thread, unlike Android, which queues it for the
        /// handler's looper thread.
        /// </summary>
        public bool Post(Action action) { action(); return true; }
    }
    public sealed class Looper : Java.Lang.Object { public static Looper MainLooper { get; } = new Looper(); }
}

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        public Activity() { }
        public Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Every activity gets the one shared plain Application, never the app's own Application
        /// subclass, so MoveToState tells only callbacks registered on this shared instance.
        /// </summary>
        public virtual Application Application { get; } = Application.Shared;
        public virtual FragmentManager FragmentManager { get; } = new FragmentManager();
        public virtual LayoutInflater LayoutInflater => new LayoutInflater();
        public virtual ScreenOrientation RequestedOrientation { get; set; }
        public virtual Window Window { get; } = new Window();
        public virtual IWindowManager WindowManager { get; } = new WindowManagerImpl();
        public virtual Intent Intent { get; set; } = new Intent();
        // After SetContentView, each id gives one plain view of the type first asked for (made with its (Context) or parameterless constructor).
        Dictionary<int, View> _views;
        public virtual View FindViewById(int id) => FindViewById<View>(id);
        public T FindViewById<T>(int id) where T : View
        {
            if (_views == null)
                return null;
            lock (_views)
            {
                if (!(_views.TryGetValue(id, out var view) && view is T))
                {
                    view = (View)(typeof(T).GetConstructor(new[] { typeof(Context) }) is { } ctor ? ctor.Invoke(new object[] { this }) : Activator.CreateInstance(typeof(T)));
                    view.Id = id;
                    _views[id] = view;
                }
                return (T)view;
            }
        }
        public virtual void OnBackPressed() { }
        /// <summary>
        /// Runs the action at once on whatever thread calls, whereas Android posts it to the UI
        /// thread when called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
        /// <summary>
        /// Ignores the layout and drops every view handed out before, so views found earlier are no
        /// longer the ones FindViewById returns.
        /// </summary>
        public virtual void SetContentView(int layoutResId) => _views = new Dictionary<int, View>();
        /// <summary>
        /// Runs OnPause, OnStop and OnDestroy before returning, unlike Android, which finishes the
        /// activity later.
        /// </summary>
        public virtual void Finish() => MoveToState(0);
        /// <summary>0 not created or destroyed, 1 created or stopped, 2 started or paused, 3 resumed.</summary>
        public int LifecycleState { get; private set; }
        /// <summary>Android's part: runs the lifecycle steps up to the state (OnCreate(null), OnStart, OnResume) or down to it (OnPause, OnStop, OnDestroy),
        /// each followed by the application's registered lifecycle callbacks.</summary>
        public void MoveToState(int state)
        {
            // Read at each step: a callback registered in OnCreate hears that activity's later steps.
            void Tell(Action<Application.IActivityLifecycleCallbacks> step) => Application.LifecycleCallbacks.ForEach(step);
            while (LifecycleState < state)
                switch (++LifecycleState)
                {
                    // OnCreate always gets a null bundle here, and the save-instance-state
                    // callback is never raised.
                    case 1: OnCreate(null); Tell(c => c.OnActivityCreated(this, null)); break;
                    case 2: OnStart(); Tell(c => c.OnActivityStarted(this)); break;
                    default: OnResume(); Tell(c => c.OnActivityResumed(this)); break;
                }
            while (LifecycleState > state)
                switch (LifecycleState--)
                {
                    case 3: OnPause(); Tell(c => c.OnActivityPaused(this)); break;
                    case 2: OnStop(); Tell(c => c.OnActivityStopped(this)); break;
                    default: OnDestroy(); Tell(c => c.OnActivityDestroyed(this)); break;
                }
        }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager { public Display DefaultDisplay { get; } = new Display(); }
    }
    public class Application : ContextWrapper
    {
        internal static readonly Application Shared = new Application();
        public Application() { }
        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public static Context Context => Shared;
        public virtual void OnCreate() { }
        readonly List<IActivityLifecycleCallbacks> _lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();
        internal List<IActivityLifecycleCallbacks> LifecycleCallbacks { get { lock (_lifecycleCallbacks) return new List<IActivityLifecycleCallbacks>(_lifecycleCallbacks); } }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (_lifecycleCallbacks) _lifecycleCallbacks.Add(callback); }
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }
    public class Service : ContextWrapper
    {
        public Service() { }
        public Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { }
        public Dialog(Context context, int themeResId) { }
        public virtual Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }
        public virtual void Show() => IsShowing = true;
        public virtual void Dismiss() => IsShowing = false;
        public virtual void Cancel() => IsShowing = false;
        public void SetContentView(View view) { }
        public void SetContentView(int layoutResId) { }
        public void SetCancelable(bool flag) { }
    }
    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        public void SetMessage(string message) { }
        public void SetTitle(string title) { }
        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            public Builder(Context context) => _context = context;
            public Builder(Context context, int themeResId) => _context = context;
            public Builder SetView(View view) => this;
            public Builder SetView(int layoutResId) => this;
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetTitle(string title) => this;
            public Builder SetMessage(string message) => this;
            /// <summary>
            /// Button texts and handlers are dropped, so a handler is never called; Create gives a
            /// dialog with no title, message or view.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public AlertDialog Create() => new AlertDialog(_context);
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Activity Activity { get; set; }
        public View View { get; set; }
    }
    public class FragmentManager : Java.Lang.Object
    {
        public T FindFragmentById<T>(int id) where T : Fragment => null;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction();
    }
    public class FragmentTransaction : Java.Lang.Object
    {
        public FragmentTransaction Remove(Fragment fragment) => this;
        public int Commit() => 0;
    }
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;
        public string Id { get; }
        public string Description { get; set; }
        public int LightColor { get; set; }
        public void EnableLights(bool lights) { }
        public void EnableVibration(bool vibration) { }
        public void SetVibrationPattern(long[] pattern) { }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
    }
    /// <summary>What the status bar would show of a posted notification.</summary>
    public class Notification : Java.Lang.Object
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public Android.Net.Uri Sound { get; set; }
    }
    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>Every notification posted, oldest first (a caller can look at them).</summary>
        public static List<Notification> Posted { get; } = new List<Notification>();
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void DeleteNotificationChannel(string channelId) { }
        /// <summary>
        /// Keeps every post, so a second Notify with the same id adds another entry where Android
        /// replaces the first, and Cancel removes nothing.
        /// </summary>
        public void Notify(int id, Notification notification) { lock (Posted) Posted.Add(notification); }
        public void Cancel(int id) { }
    }
    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000 }
    public sealed class PendingIntent : Java.Lang.Object
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }
}
