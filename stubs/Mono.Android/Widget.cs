// Stand-in for Mono.Android's Android.Widget: plain declarations that hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0, Long = 1 }
    public enum LayoutRules { AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, AlignParentStart = 20, AlignParentEnd = 21 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        string _text = "";
        public virtual string Text { get => _text; set { _text = value ?? ""; TextChanged?.Invoke(this, new TextChangedEventArgs(_text)); } }
        public virtual string Hint { get; set; }
        public virtual string Error { get; set; }
        public virtual InputTypes InputType { get; set; }
        public virtual GravityFlags Gravity { get; set; }
        public virtual PaintFlags PaintFlags { get; set; }
        public virtual Typeface Typeface { get; set; }
        public virtual float TextSize { get; set; }
        public int Length() => _text.Length;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        /// <summary>
        /// The colour is ignored and nothing is stored, unlike Android, which changes the text
        /// colour.
        /// </summary>
        public virtual void SetTextColor(Color color) { }
        public virtual void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public virtual void SetText(string text, BufferType type) => Text = text;
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected EditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Each read builds a new wrapper over this view, unlike Android, which keeps one editable
        /// buffer; any edit made through a wrapper goes straight into Text.
        /// </summary>
        public IEditable EditableText => new Editable(this);
        public int SelectionStart { get; private set; }
        /// <summary>
        /// Any index is stored without a bounds check, unlike Android, which throws when the index
        /// is beyond the text. Changing Text later does not move it.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = index;
        sealed class Editable : Java.Lang.Object, IEditable
        {
            readonly TextView _view;
            public Editable(TextView view) => _view = view;
            public void Clear() => _view.Text = "";
            public IEditable Delete(int st, int en) { _view.Text = _view.Text.Remove(st, en - st); return this; }
            public IEditable Insert(int where, string text) { _view.Text = _view.Text.Insert(where, text); return this; }
            public override string ToString() => _view.Text;
        }
    }
    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Button(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual bool Checked { get; set; }
    }
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual Drawable Drawable { get; private set; }
        ScaleType _scaleType = ScaleType.FitCenter;
        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;
        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        /// <summary>
        /// The resource is never loaded and Drawable stays as it was, unlike Android, which shows
        /// the resource's image.
        /// </summary>
        public virtual void SetImageResource(int resId) { }
        /// <summary>
        /// The filter is ignored, unlike Android, which tints the image.
        /// </summary>
        public void SetColorFilter(Color color) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType CenterInside = new ScaleType(), FitCenter = new ScaleType(), FitXy = new ScaleType(), CenterCrop = new ScaleType(), Center = new ScaleType();
        }
    }
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ImageButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) => Gravity = gravity;
            public GravityFlags Gravity { get; set; }
        }
    }
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LinearLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Orientation Orientation { get; set; }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            /// <summary>
            /// The rule is dropped and never recorded, unlike Android, which keeps it for layout.
            /// </summary>
            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int subject) { }
        }
    }
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ScrollView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
    public class ViewSwitcher : FrameLayout
    {
        public ViewSwitcher(Context context) : base(context) { }
        public ViewSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Animation InAnimation { get; set; }
        public Animation OutAnimation { get; set; }
        /// <summary>
        /// Only one view is made and added, unlike Android, which calls MakeView twice so the
        /// switcher has two children to swap between.
        /// </summary>
        public void SetFactory(IViewFactory factory) => AddView(factory.MakeView());
        public interface IViewFactory : IJavaObject { View MakeView(); }
    }
    public class ImageSwitcher : ViewSwitcher
    {
        public ImageSwitcher(Context context) : base(context) { }
        public ImageSwitcher(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The image is ignored and no child view changes, unlike Android, which sets it on the
        /// next view and switches to it.
        /// </summary>
        public void SetImageResource(int resid) { }
        public void SetImageDrawable(Drawable drawable) { }
    }
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Any value is kept without clamping, unlike Android, which keeps progress within its
        /// range up to Max.
        /// </summary>
        public virtual int Progress { get; set; }
        public virtual int Max { get; set; } = 100;
    }
    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context) { }
        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int MaxValue { get; set; }
        public int MinValue { get; set; }
        public int Value { get; set; }
        /// <summary>
        /// The labels are ignored, unlike Android, which shows them in place of the numbers.
        /// </summary>
        public void SetDisplayedValues(string[] displayedValues) { }
    }
    public interface IListAdapter : IJavaObject { }
    public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) => Items = objects;
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) => Items = objects;
        public IList<T> Items { get; }
    }
    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public IListAdapter Adapter { get; set; }
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        /// <summary>Taps the item at position, as a user would.</summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(view, position, id));
            return ItemClick != null;
        }
    }
    public static class AdapterView
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(View view, int position, long id) { View = view; Position = position; Id = id; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }
    public class Toast : Java.Lang.Object
    {
        /// <summary>
        /// The message text never reaches this view, because MakeText does not pass it on, unlike
        /// Android, whose toast view shows the text.
        /// </summary>
        public View View { get; set; } = new TextView(null) { Id = Android.Resource.Id.Message };
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast();
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        /// <summary>
        /// Nothing is displayed, unlike Android, which shows the toast on screen.
        /// </summary>
        public void Show() { }
    }
}
