// Stand-in for Mono.Android's Android.Views (+ Animations, InputMethods): plain declarations, nothing is drawn or laid out.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Mirrors Android view, window, animation and input-method types as managed classes. Views
    /// keep plain property values and a child list, and drawing, layout and system calls do
    /// nothing.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum GravityFlags { NoGravity = 0, Top = 48, Bottom = 80, Left = 3, Right = 5, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Fill = 119, Start = 8388611, End = 8388613 }
    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = int.MinValue }
    [Flags] public enum SoftInput { AdjustResize = 16, AdjustPan = 32, StateHidden = 2, StateAlwaysHidden = 3 }
    [Flags] public enum SystemUiFlags { Visible = 0, LayoutStable = 256, LayoutFullscreen = 1024 }
    [Flags] public enum StatusBarVisibility { Visible = 0, Hidden = 1 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }
    public enum Keycode { Unknown = 0, Back = 4, Del = 67, Enter = 66 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }
    public enum WindowFeatures { NoTitle = 1 }

    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the resource id and never attaches to the root, so each call gives a bare View,
        /// where Android builds the layout's view tree.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater();
        public virtual View Inflate(int resource, ViewGroup root) => new View(root?.Context);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => new View(root?.Context);
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context Context { get; }
        public virtual int Id { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual float Alpha { get; set; } = 1;
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -2);
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public virtual float ScaleX { get; set; } = 1;
        public virtual float ScaleY { get; set; } = 1;
        public virtual bool ClipToOutline { get; set; }
        public virtual int ScrollX { get; set; }
        public virtual int ScrollY { get; set; }
        public virtual Resources Resources => Context?.Resources ?? Resources.System;
        public virtual ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public virtual IBinder WindowToken => null;
        public virtual IViewParent Parent { get; set; }
        public virtual StatusBarVisibility SystemUiVisibility { get; set; }
        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public virtual void Invalidate() { }
        public void PostInvalidate() { }
        public virtual void RequestLayout() { }
        /// <summary>
        /// Gives true without moving focus, while Android gives false when the view cannot take
        /// focus.
        /// </summary>
        public bool RequestFocus() => true;
        public virtual void ClearFocus() { }
        public virtual View FocusSearch(FocusSearchDirection direction) => null;
        /// <summary>
        /// Leaves the array unchanged, while Android writes the view's x and y screen coordinates
        /// into it.
        /// </summary>
        public void GetLocationOnScreen(int[] location) { }
        /// <summary>
        /// Takes each spec's size whatever its mode and never calls OnMeasure, unlike Android,
        /// whose Measure runs OnMeasure.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { MeasuredWidth = MeasureSpec.GetSize(widthMeasureSpec); MeasuredHeight = MeasureSpec.GetSize(heightMeasureSpec); }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnFinishInflate() { }
        protected virtual void OnConfigurationChanged(Configuration newConfig) { }
        protected virtual void OnRestoreInstanceState(IParcelable state) { }
        protected virtual IParcelable OnSaveInstanceState() => null;
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        /// <summary>
        /// Never raises Touch or Click and passes straight to OnTouchEvent, while Android offers
        /// the event to a touch listener first.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);
        public virtual void SetBackgroundColor(Color color) { }
        public virtual void SetBackgroundResource(int resid) { }
        public virtual void SetPadding(int left, int top, int right, int bottom) { }
        public virtual void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);
        public void SetWillNotDraw(bool willNotDraw) { }
        public void SetY(float y) { }
        public virtual void BringToFront() { }
        /// <summary>
        /// Drops the listener, so OnTouch is never called.
        /// </summary>
        public void SetOnTouchListener(IOnTouchListener l) { }
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        public static class MeasureSpec
        {
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        }
        public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) => Event = e;
            public MotionEvent Event { get; }
        }
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) => HasFocus = hasFocus;
            public bool HasFocus { get; }
        }
    }

    public interface IViewParent : IJavaObject { }
    public interface IMenu : IJavaObject { int Size(); IMenuItem GetItem(int index); }
    public interface IMenuItem : IJavaObject { int ItemId { get; } bool IsChecked { get; } IMenuItem SetChecked(bool @checked); }
    public interface IBinder : IJavaObject { }

    public class ViewGroup : View, IViewParent
    {
        readonly System.Collections.Generic.List<View> _children = new System.Collections.Generic.List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public int ChildCount => _children.Count;
        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public virtual void AddView(View child) => AddView(child, -1);
        /// <summary>
        /// Puts no check on a child that already has a parent, where Android throws.
        /// </summary>
        public virtual void AddView(View child, int index)
        {
            if (index < 0) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
        }
        public virtual void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child); }
        public virtual void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));
        /// <summary>
        /// Leaves the removed child's Parent set, while Android clears it.
        /// </summary>
        public virtual void RemoveView(View view) { if (_children.Remove(view)) ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, view)); }
        public virtual void RemoveAllViews() { foreach (var c in _children.ToArray()) RemoveView(c); }
        public virtual void RemoveAllViewsInLayout() => RemoveAllViews();
        public override View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (var c in _children) { var v = c.FindViewById(id); if (v != null) return v; }
            return null;
        }
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }
        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        /// <summary>
        /// Keeps no listener, so OnGlobalLayout is never called.
        /// </summary>
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { }
        public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View(null);
        public View CurrentFocus { get; set; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public void AddFlags(WindowManagerFlags flags) { }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
        public void SetBackgroundDrawableResource(int resId) { }
        public void SetGravity(GravityFlags gravity) { }
        public void SetLayout(int width, int height) { }
        public void SetSoftInputMode(SoftInput mode) { }
        public void SetStatusBarColor(Color color) { }
    }
    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public GravityFlags Gravity { get; set; }
    }
    public interface IWindowManager : IJavaObject { Display DefaultDisplay { get; } }
    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Both fill nothing, so the passed objects keep their values, unlike Android, which writes
        /// the display's metrics and size.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics) { }
        public void GetSize(Point outSize) { }
    }
    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public class GestureDetector : Java.Lang.Object
    {
        public GestureDetector(IOnGestureListener listener) { }
        public GestureDetector(Context context, IOnGestureListener listener) { }
        /// <summary>
        /// Ignores the event and gives false, so no gesture listener callback runs.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : IJavaObject { float GetInterpolation(float input); }
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public virtual float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2 + 0.5);
    }
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
    }
    public static class AnimationUtils
    {
        /// <summary>
        /// Ignores the id and gives an Animation with Duration 0.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}
