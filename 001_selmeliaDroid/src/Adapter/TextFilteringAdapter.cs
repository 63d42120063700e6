/*
 * Filtering list adapter that swaps in a custom row view for one template and leaves every other
 * template to MvvmCross. The constructors only forward to the base class; the IntPtr form is the
 * one the Android runtime uses to wrap an existing Java object.
 */
using Android.Views;
using selmelia.Droid.Adapter.ListItems;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;

namespace selmelia.Droid.Adapter
{
    public class TextFilteringAdapter
        : MvxFilteringAdapter
    {
        public TextFilteringAdapter(Android.Content.Context context) : base(context)
        {
        }

        public TextFilteringAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        protected TextFilteringAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
        {
            // Rows that use the TextViewListItem layout are built with this adapter's context and
            // inflater holder.
            if (templateId == Resource.Layout.TextViewListItem)
            {
                return new TextViewListItem(this.Context, this.BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
            }
            // Every other template gets the default MvvmCross row view.
            return base.CreateBindableView(dataContext, parent, templateId);
        }
    }
}
