/*
 * MvvmCross recycler view that switches between itself and an optional empty-state view. When the
 * adapter is missing or has no items, the empty view is shown and the list is hidden; otherwise
 * the reverse. SetAdapter moves a CustomAdapterDataObserver from the old adapter to the new one,
 * so that later data changes re-run InitEmptyView. SetEmptyView applies the same rule at once.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace selmelia.Droid.Helpers
{
    /// <summary>
    /// The Java-side name lets layout files refer to the class by this fully qualified name.
    /// </summary>
    [Register("selmelia.Droid.Helpers.CustomFilledRecyclerView")]
    public class CustomFilledRecyclerView : MvxRecyclerView
    {
        private View _emptyView;
        private CustomAdapterDataObserver _customDataObserver;

        /// <summary>
        /// Used when the runtime wraps an existing Java instance.
        /// </summary>
        public CustomFilledRecyclerView(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomFilledRecyclerView(Context context, IAttributeSet attrs):base(context,attrs)
        {
        }

        public CustomFilledRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public CustomFilledRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle, adapter)
        {
        }

        public void InitEmptyView()
        {
            // Without an empty view nothing is toggled, so the list stays visible even when it is
            // empty.
            if (_emptyView == null)
            {
                return;
            }

            _emptyView.Visibility = (GetAdapter() == null || GetAdapter().ItemCount == 0) ? ViewStates.Visible : ViewStates.Gone;
            Visibility = (GetAdapter() == null || GetAdapter().ItemCount == 0) ? ViewStates.Gone : ViewStates.Visible;
        }

        public override void SetAdapter(RecyclerView.Adapter adapter)
        {
            RecyclerView.Adapter oldAdapter = GetAdapter();
            base.SetAdapter(adapter);
            // The old adapter is detached only if an observer was created here earlier; a fresh
            // observer is then made, even when the new adapter is null.
            if (oldAdapter != null && _customDataObserver != null)
            {
                oldAdapter.UnregisterAdapterDataObserver(_customDataObserver);
            }
            _customDataObserver = new CustomAdapterDataObserver(this);
            if (adapter != null)
            {
                adapter.RegisterAdapterDataObserver(_customDataObserver);
            }
        }

        public void SetEmptyView(View view)
        {
            _emptyView = view;
            InitEmptyView();
        }
    }
}
