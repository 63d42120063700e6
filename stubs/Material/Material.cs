// Stand-in for Google.Android.Material: bottom navigation (holds its menu items), snackbar and tabs as plain declarations.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected BottomNavigationView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public IMenu Menu { get; } = new MenuImpl();
        /// <summary>
        /// Loads nothing, so items appear only as GetItem asks for them.
        /// </summary>
        public void InflateMenu(int resId) { }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem item) => Item = item;
            public IMenuItem Item { get; }
        }
        sealed class MenuImpl : Java.Lang.Object, IMenu
        {
            readonly List<IMenuItem> _items = new List<IMenuItem>();
            public int Size() => _items.Count;
            /// <summary>
            /// Makes an item on demand for any index, with the index as its id, whereas the real
            /// menu throws for an index past its size.
            /// </summary>
            public IMenuItem GetItem(int index)
            {
                while (_items.Count <= index) _items.Add(new MenuItemImpl(_items.Count));
                return _items[index];
            }
        }
        sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
        {
            public MenuItemImpl(int id) => ItemId = id;
            public int ItemId { get; }
            public bool IsChecked { get; private set; }
            public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        }
    }
    public class BottomNavigationMenuView : ViewGroup
    {
        public BottomNavigationMenuView(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        public static Snackbar Make(View view, string text, int duration) => new Snackbar();
        public Snackbar SetAction(string text, Action<View> clickHandler) => this;
        public void Show() { }
        public void Dismiss() { }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : FrameLayout
    {
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh) { }
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) { }
    }
}
