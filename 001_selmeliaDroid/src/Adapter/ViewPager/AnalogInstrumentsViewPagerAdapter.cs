/*
 * ViewPager adapter that gives every page the same width and builds each page's view holder from
 * one fixed set of layout values. The constructor stores the values, and CreateBindableViewHolder
 * passes them, together with the template id, to a new AnalogInstrumentsViewPagerViewHolder each
 * time a page is created.
 */
using Android.Content;
using Android.Views;
using AndroidX.ViewPager.Widget;
using selmelia.Droid.Adapter.ViewHolder;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Content.Res;
using Android.Util;

namespace selmelia.Droid.Adapter.ViewPager
{
    public class AnalogInstrumentsViewPagerAdapter : BasePagerAdapter
    {
        private int _size;
        private int _percentOfMax;
        private float _pageWitdh;
        private Orientation _orientation;
        private int _margin;
        private int _marginLeft;

        public AnalogInstrumentsViewPagerAdapter(
            Context context,
            IMvxAndroidBindingContext bindingContext,
            int size,
            int percentOfMax,
            float pageWitdh,
            Orientation orientation,
            int margin,
            int marginLeft) : base(context, bindingContext)
        {
            this._size = size;
            this._percentOfMax = percentOfMax;
            this._pageWitdh = pageWitdh;
            this._orientation = orientation;
            this._margin = margin;
            this._marginLeft = marginLeft;
        }

        public override float GetPageWidth(int position)
        {
            // ViewPager reads this as a fraction of its own width for every position; 0.5 shows
            // two pages side by side, and 1.0 shows one full page.
            return _pageWitdh;
        }

        protected override BaseViewPagerViewHolder CreateBindableViewHolder(int templateId)
        {
            return new AnalogInstrumentsViewPagerViewHolder(Context, BindingContext.LayoutInflaterHolder, templateId, _size, _percentOfMax, _orientation, _margin, _marginLeft);
        }
    }
}
