/*
 * Turns each item of ItemsSource into a page. A subclass supplies the bindable holder;
 * InstantiateItem sets the item as its DataContext and adds it to the container, and DestroyItem
 * removes it. Replacing ItemsSource makes the pager rebuild every page.
 */
using System.Collections;
using Android.Content;
using Android.Views;
using AndroidX.ViewPager.Widget;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewPager
{
    /// <summary>
    /// Pager adapter that makes one bindable page per item of ItemsSource, with the item as the
    /// page's data context.
    /// </summary>
    public abstract class BasePagerAdapter : PagerAdapter
    {
        private IEnumerable _itemsSource;

        protected BasePagerAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext;
        }

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                // The pager reacts by asking GetItemPosition about each live page. PositionNone
                // below makes it destroy and recreate all of them.
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Count() enumerates the source, and a null source gives 0 pages.
        /// </summary>
        public override int Count => _itemsSource?.Count() ?? 0;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var holder = CreateBindableViewHolder(ItemTemplateId);
            // ElementAt walks the enumerable up to position, so the third page takes the item at
            // index 2.
            holder.DataContext = _itemsSource.ElementAt(position);
            container.AddView(holder);
            return holder;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var holder = (BaseViewPagerViewHolder)@object;
            container.RemoveView(holder);
            // Cleared after removal so the page's bindings let go of the item.
            holder.DataContext = null;
        }

        // Every page is made again after a change, so no page keeps the item of another position.
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionNone;
        }

        protected abstract BaseViewPagerViewHolder CreateBindableViewHolder(int templateId);
    }
}
