/*
 * A list row that shows one TextView bound to the Text property of a TextViewModel.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace selmelia.Droid.Adapter.ListItems
{
    public class TextViewListItem : MvxListItemView
    {
        private TextView text;

        public TextViewListItem(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId) : base(context, layoutInflaterHolder, dataContext,parent, templateId)
        {
            text = Content.FindViewById<TextView>(Resource.Id._text);

            // DelayBind holds the bindings until the row's data context is set, because rows are
            // built before they receive items.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<TextViewListItem, TextViewModel>();
                set.Bind(text).To(x => x.Text);
                set.Apply();
            });
        }
    }
}
