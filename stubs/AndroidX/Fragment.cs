// Stand-in for AndroidX.Fragment, AndroidX.AppCompat and AndroidX.Core: plain declarations, no Android runtime behind them.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public FragmentActivity Activity { get; set; }
        public Context Context => Activity;
        public virtual View View { get; set; }
        /// <summary>
        /// Falls back to Resources.System when no Activity is set in this stub; AndroidX throws
        /// IllegalStateException for a fragment not attached to a context.
        /// </summary>
        public Resources Resources => Activity?.Resources ?? Resources.System;
        public FragmentManager FragmentManager { get; set; }
        public bool RetainInstance { get; set; }
        public void StartActivity(Intent intent) => Activity?.StartActivity(intent);
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
    }
    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
        public DialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Dialog Dialog { get; private set; }
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public void SetStyle(int style, int theme) { }
        /// <summary>
        /// Only calls OnCreateDialog(null) and keeps the result, never showing it; AndroidX adds
        /// the fragment through a transaction and creates and shows its dialog later in the
        /// lifecycle.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag) => Dialog = OnCreateDialog(null);
        public virtual void Dismiss() { Dialog?.Dismiss(); }
    }
    public class FragmentManager : Java.Lang.Object
    {
        public IList<Fragment> Fragments { get; } = new List<Fragment>();
        public int BackStackEntryCount { get; set; }
        public bool PopBackStackImmediate() { if (BackStackEntryCount == 0) return false; BackStackEntryCount--; return true; }
        public Fragment FindFragmentById(int id) => null;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction();
    }
    public class FragmentTransaction : Java.Lang.Object
    {
        public FragmentTransaction Remove(Fragment fragment) => this;
        /// <summary>
        /// Remove and Commit change nothing here and Commit returns 0; in AndroidX Commit returns a
        /// negative number unless the transaction was added to the back stack.
        /// </summary>
        public int Commit() => 0;
    }
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { }
        public FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        public AppCompatActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    /// <summary>A shown dialog stays in Showing until one of its buttons is clicked (as the user would tap it) or it is dismissed.</summary>
    public class AlertDialog : Dialog
    {
        static readonly List<AlertDialog> _showing = new List<AlertDialog>();
        public AlertDialog(Context context) : base(context) { }
        public static AlertDialog[] Showing { get { lock (_showing) return _showing.ToArray(); } }
        public string Title { get; private set; }
        public View View { get; private set; }
        public List<(string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons { get; } = new List<(string, EventHandler<DialogClickEventArgs>)>();
        public override void Show() { base.Show(); lock (_showing) _showing.Add(this); }
        public override void Dismiss() { base.Dismiss(); lock (_showing) _showing.Remove(this); }
        /// <summary>Taps Buttons[index] (in the order set: positive, negative, neutral).</summary>
        public void Click(int index)
        {
            Dismiss();
            Buttons[index].Handler?.Invoke(this, new DialogClickEventArgs());
        }
        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title;
            View _view;
            readonly List<(string, EventHandler<DialogClickEventArgs>)> _buttons = new List<(string, EventHandler<DialogClickEventArgs>)>();
            public Builder(Context context) => _context = context;
            public Builder(Context context, int themeResId) => _context = context;
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) => this;
            public Builder SetView(View view) { _view = view; return this; }
            public Builder SetCancelable(bool cancelable) => this;
            /// <summary>
            /// Each Set*Button call appends, so Click indexes follow call order and a repeated call
            /// adds a second entry; AndroidX keeps one slot per button kind and replaces it.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((text, handler)); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((text, handler)); return this; }
            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context) { Title = _title, View = _view };
                dialog.Buttons.AddRange(_buttons);
                return dialog;
            }
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public PorterDuff.Mode SupportBackgroundTintMode { get; set; }
    }
    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatEditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
    public class Guideline : View
    {
        public Guideline(Context context) : base(context) { }
        public Guideline(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public float GuidelinePercent { get; private set; }
        public void SetGuidelinePercent(float ratio) => GuidelinePercent = ratio;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Always 0 here, whatever the id; AndroidX returns the resource's color and throws for an
        /// unknown id.
        /// </summary>
        public static int GetColor(Context context, int id) => 0;
        public static Drawable GetDrawable(Context context, int id) => new BitmapDrawable(context?.Resources, Bitmap.CreateScaledBitmap(null, 1, 1, false));
    }
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Joins authority and file.Path directly; AndroidX maps the file through the provider's
        /// configured paths and throws IllegalArgumentException for a file outside them.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse("content://" + authority + "/" + file.Path);
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object { }
        public class BigTextStyle : Style
        {
            public BigTextStyle SetBigContentTitle(string title) => this;
            public BigTextStyle BigText(string text) => this;
        }
        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetBadgeIconType(int icon) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetSound(Android.Net.Uri sound) { _notification.Sound = sound; return this; }
            public Builder SetColor(int argb) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetLights(int argb, int onMs, int offMs) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetPriority(int pri) => this;
            public Notification Build() => _notification;
        }
    }
}
