using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Adapter.ViewPager
{
    /// <summary>
    /// One pager page: the item template inflated with its own binding context, whose data
    /// context is the page's item.
    /// </summary>
    public abstract class BaseViewPagerViewHolder : FrameLayout, IMvxBindingContextOwner
    {
        protected BaseViewPagerViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected BaseViewPagerViewHolder(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, int templateId) : base(context)
        {
            var bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder);
            BindingContext = bindingContext;
            View = templateId == 0 ? this : this.BindingInflate(templateId, this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        // The inflated template (the page itself when there is none).
        public View View { get; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
    }
}
