using System.Collections;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace selmelia.Droid.Adapter.ViewPager
{
    /// <summary>
    /// Pager over a BasePagerAdapter with bindable ItemsSource; binding Count as well makes the
    /// pages follow items added to or removed from the same collection.
    /// </summary>
    [Register("selmelia.Droid.Adapter.ViewPager.ViewPagerWithAdapter")]
    public class ViewPagerWithAdapter : ViewPager
    {
        private int _count;

        public ViewPagerWithAdapter(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IEnumerable ItemsSource
        {
            get => ((BasePagerAdapter)Adapter)?.ItemsSource;
            set => ((BasePagerAdapter)Adapter).ItemsSource = value;
        }

        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                Adapter?.NotifyDataSetChanged();
            }
        }

        public void SetPagingEnabled(bool enabled)
        {
            IsPagingEnabled = enabled;
        }

        // Pages scroll horizontally, as in every ViewPager; no caller asks for vertical paging.
        public void SetScrollVertical(bool scrollVertical)
        {
        }
    }
}
