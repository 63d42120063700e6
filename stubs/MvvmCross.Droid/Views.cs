// Stand-in for MvvmCross's Android views (activities, fragments, recycler and list views, the top activity; not served here): plain views that hold their view model and binding context.
using System;
using System.Collections;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The activity in front; the presenter sets it when it shows an activity, a launcher may set the first one.</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
    {
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public abstract class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView
    {
        protected MvxAppCompatActivity() => BindingContext = new MvxAndroidBindingContext(this, null);
        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            => BindingContext = new MvxAndroidBindingContext(this, null);
        public IMvxBindingContext BindingContext { get; set; }
        public IMvxViewModel ViewModel { get => (IMvxViewModel)BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    public abstract class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        protected MvxAppCompatActivity() { }
        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public abstract class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxAndroidView
    {
        protected MvxFragment() => BindingContext = new MvxAndroidBindingContext(null, null);
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            => BindingContext = new MvxAndroidBindingContext(null, null);
        public IMvxBindingContext BindingContext { get; set; }
        public IMvxViewModel ViewModel { get => (IMvxViewModel)BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    public abstract class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        protected MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public abstract class MvxDialogFragment : DialogFragment, IMvxAndroidView
    {
        protected MvxDialogFragment() => BindingContext = new MvxAndroidBindingContext(null, null);
        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            => BindingContext = new MvxAndroidBindingContext(null, null);
        public IMvxBindingContext BindingContext { get; set; }
        public IMvxViewModel ViewModel { get => (IMvxViewModel)BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    public abstract class MvxDialogFragment<TViewModel> : MvxDialogFragment where TViewModel : class, IMvxViewModel
    {
        protected MvxDialogFragment() { }
        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        ICommand ItemClick { get; set; }
        IMvxTemplateSelector ItemTemplateSelector { get; set; }
        object GetItem(int position);
    }

    /// <summary>Items come from ItemsSource; the template selector gives each item's view type and layout.</summary>
    public class MvxRecyclerAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext) => BindingContext = bindingContext;
        protected MvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IMvxAndroidBindingContext BindingContext { get; }
        public ICommand ItemClick { get; set; }
        public IMvxTemplateSelector ItemTemplateSelector { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                // The whole list is refreshed on each set, but changes made inside the collection
                // are not followed, unlike MvvmCross, which listens to INotifyCollectionChanged.
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => _itemsSource?.Count() ?? 0;

        public virtual object GetItem(int position) => _itemsSource.ElementAt(position);

        public override int GetItemViewType(int position) => ItemTemplateSelector?.GetItemViewType(GetItem(position)) ?? 0;

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext);
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
            => bindingContext.LayoutInflaterHolder.LayoutInflater.Inflate(ItemTemplateSelector?.GetItemLayoutId(viewType) ?? viewType, parent, false);

        /// <summary>
        /// Only the data context is set, and the ItemClick command is never run, unlike MvvmCross,
        /// which runs it when an item is tapped.
        /// </summary>
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            if (holder is IMvxBindingContextOwner owner)
                owner.BindingContext.DataContext = GetItem(position);
        }
    }

    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, IMvxBindingContextOwner
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView) => BindingContext = context;
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
    }

    /// <summary>A recycler view whose adapter is an MvxRecyclerAdapter unless one is given.</summary>
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : this(context, attrs, defStyle, new MvxRecyclerAdapter(new MvxAndroidBindingContext(context, null))) { }
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle)
            => Adapter = adapter;
        protected MvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IMvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMvxRecyclerAdapter;
            set => SetAdapter((AndroidX.RecyclerView.Widget.RecyclerView.Adapter)value);
        }

        public IEnumerable ItemsSource { get => Adapter?.ItemsSource; set => Adapter.ItemsSource = value; }
        public ICommand ItemClick { get => Adapter?.ItemClick; set => Adapter.ItemClick = value; }
        public IMvxTemplateSelector ItemTemplateSelector { get => Adapter?.ItemTemplateSelector; set => Adapter.ItemTemplateSelector = value; }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxListItemView
    {
        int TemplateId { get; }
        View Content { get; }
    }

    /// <summary>A list row inflated from its template, with the item as data context.</summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context)
        {
            TemplateId = templateId;
            BindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            // The content is inflated but not added as a child of this frame, unlike MvvmCross,
            // whose list item view inflates its template into itself.
            Content = (layoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(context)).Inflate(templateId, parent, false);
        }

        public int TemplateId { get; }
        public View Content { get; }
        public IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>
    /// Holds only a context and a binding context; there are no items, filtering or adapter
    /// methods, unlike the MvvmCross class, which is a full filtering list adapter.
    /// </summary>
    public class MvxFilteringAdapter : Java.Lang.Object
    {
        public MvxFilteringAdapter(Context context) : this(context, new MvxAndroidBindingContext(context, null)) { }

        public MvxFilteringAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext;
        }

        protected MvxFilteringAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected Context Context { get; }
        protected IMvxAndroidBindingContext BindingContext { get; }

        protected virtual IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
            => new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
    }
}
