// Stand-in for AndroidX.RecyclerView and AndroidX.ViewPager: plain declarations that hold their adapters and positions; nothing is laid out.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        Adapter _adapter;
        LayoutManager _layout;
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected RecyclerView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Only stores the adapter; AndroidX also registers the RecyclerView as a data observer,
        /// which this stub never does, so Notify* calls reach only observers registered directly.
        /// </summary>
        public virtual void SetAdapter(Adapter adapter) => _adapter = adapter;
        public Adapter GetAdapter() => _adapter;
        public virtual void SetLayoutManager(LayoutManager layout) => _layout = layout;
        public LayoutManager GetLayoutManager() => _layout;
        public void AddItemDecoration(ItemDecoration decor) { }
        public virtual void ScrollToPosition(int position) => _layout?.ScrollToPosition(position);
        /// <summary>
        /// Jumps like ScrollToPosition instead of going through
        /// LayoutManager.SmoothScrollToPosition as AndroidX does.
        /// </summary>
        public virtual void SmoothScrollToPosition(int position) => _layout?.ScrollToPosition(position);

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();
            protected Adapter() { }
            protected Adapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);
            public void NotifyDataSetChanged() { foreach (var o in _observers.ToArray()) o.OnChanged(); }
            public void NotifyItemRangeInserted(int positionStart, int itemCount) { foreach (var o in _observers.ToArray()) o.OnItemRangeInserted(positionStart, itemCount); }
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) { foreach (var o in _observers.ToArray()) o.OnItemRangeRemoved(positionStart, itemCount); }
        }
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView;
            protected ViewHolder(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
            public View ItemView { get; }
            public bool IsRecyclable { get; set; } = true;
        }
        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
        }
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
        }
        public class State : Java.Lang.Object { public int ItemCount { get; set; } }
        public sealed class Recycler : Java.Lang.Object { }
        public abstract class LayoutManager : Java.Lang.Object
        {
            readonly List<View> _children = new List<View>();
            public int Width { get; set; }
            public int Height { get; set; }
            public int ChildCount => _children.Count;
            public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
            public int GetDecoratedLeft(View child) => child.Left;
            public int GetDecoratedRight(View child) => child.Right;
            public int GetDecoratedTop(View child) => child.Top;
            public int GetDecoratedBottom(View child) => child.Bottom;
            /// <summary>
            /// Treats position as a child index, and no child is ever added, so this gives null;
            /// AndroidX matches the adapter position of laid-out children.
            /// </summary>
            public virtual View FindViewByPosition(int position) => GetChildAt(position);
            public virtual void OnLayoutChildren(Recycler recycler, State state) { }
            public virtual bool CanScrollHorizontally() => false;
            public virtual bool CanScrollVertically() => false;
            public virtual int ScrollHorizontallyBy(int dx, Recycler recycler, State state) => 0;
            public virtual int ScrollVerticallyBy(int dy, Recycler recycler, State state) => 0;
            public virtual void ScrollToPosition(int position) { }
            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) { }
            public virtual void OnScrollStateChanged(int state) { }
        }
    }
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        int _first;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) => Orientation = orientation;
        public int Orientation { get; set; }
        public bool StackFromEnd { get; set; }
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override void ScrollToPosition(int position) => _first = position;
        public void ScrollToPositionWithOffset(int position, int offset) => _first = position;
        public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position) => _first = position;
        public int FindFirstVisibleItemPosition() => _first;
        /// <summary>
        /// Both return the last scrolled-to position (0 at start), not the visible range; AndroidX
        /// returns NoPosition when nothing is shown.
        /// </summary>
        public int FindLastVisibleItemPosition() => _first;
    }
    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// spanCount is ignored, so this acts as a vertical LinearLayoutManager.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }
    public abstract class SnapHelper : Java.Lang.Object
    {
        public abstract int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, View targetView);
    }
    public class LinearSnapHelper : SnapHelper
    {
        /// <summary>
        /// Always [0, 0] here, so no snap distance is computed.
        /// </summary>
        public override int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, View targetView) => new int[2];
    }
    public class PagerSnapHelper : SnapHelper
    {
        public override int[] CalculateDistanceToFinalSnap(RecyclerView.LayoutManager layoutManager, View targetView) => new int[2];
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter() { }
        protected PagerAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public const int PositionNone = -2;
        public virtual float GetPageWidth(int position) => 1f;
        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;
        /// <summary>
        /// Does nothing here; in AndroidX it makes the ViewPager refresh its pages.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual PagerAdapter Adapter { get; set; }
        public virtual int CurrentItem { get; set; }
        public virtual void SetCurrentItem(int item, bool smoothScroll) => CurrentItem = item;
        public override bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;
        public interface IPageTransformer : IJavaObject { void TransformPage(View page, float position); }
        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) => Position = position;
            public int Position { get; }
        }
    }
}
