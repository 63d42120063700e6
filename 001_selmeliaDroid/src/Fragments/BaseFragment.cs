/*
 * Provides a generic MvvmCross fragment base that inflates a bound layout and lets subclasses
 * react to the first global layout pass of the root view or of a child recycler view.
 * InflateContentView and GetChild each store their view and attach a new LayoutListener whose
 * Layout event is wired to the virtual OnLayout or OnLayoutChild handler. Each handler removes its
 * listener from the view tree so later layout passes no longer reach it.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Runtime;

using selmelia.Droid.Events;

using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;

using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Adapter;
using MvvmCross.Platforms.Android.Views;
using System.Runtime;

namespace selmelia.Droid.Fragments
{
    public abstract class BaseFragment<T> : MvxFragment<T>
        where T : class, IMvxViewModel
    {
        #region Protected Properties

        protected Activity TopActivity
        {
            get
            {
                // Resolved from the IoC container on every access, so it returns whichever
                // activity is on top at call time.
                return Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            }
        }

        #endregion

        #region Private Properties

        private View _view;
        private MvxRecyclerView _childView;
        private LayoutListener _layoutListener;
        private LayoutListener _layoutListenerChild;

        #endregion

        #region Construct

        protected BaseFragment() : base()
        {
        }

        /// <summary>
        /// Used by the Xamarin.Android runtime to wrap an existing Java instance; it only forwards
        /// the handle.
        /// </summary>
        protected BaseFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// Binding inflation ties the layout's bindings to this fragment's binding context; the
        /// root is kept in _view because OnLayout needs it to unregister the listener.
        /// </summary>
        protected View InflateContentView(int resourceId, ViewGroup viewGroup)
        {
            _view = this.BindingInflate(resourceId, viewGroup);
            _layoutListener = new LayoutListener();
            _layoutListener.Layout += OnLayout;
            _view.ViewTreeObserver.AddOnGlobalLayoutListener(_layoutListener);
            return _view;
        }

        /// <summary>
        /// If parent has no view with resourceId, FindViewById returns null and the next lines
        /// throw. A second call replaces the stored view and listener, so OnLayoutChild only
        /// unregisters the latest one.
        /// </summary>
        protected virtual MvxRecyclerView GetChild(int resourceId, View parent)
        {
            _childView = parent.FindViewById<MvxRecyclerView>(resourceId);
            _layoutListenerChild = new LayoutListener();
            _layoutListenerChild.Layout += OnLayoutChild;
            _childView.ViewTreeObserver.AddOnGlobalLayoutListener(_layoutListenerChild);
            return _childView;
        }

        protected virtual void OnLayoutChild(object sender, EventArgs e)
        {
            _childView.ViewTreeObserver.RemoveOnGlobalLayoutListener(_layoutListenerChild);
            _layoutListenerChild.Layout -= OnLayout;
        }

        /// <summary>
        /// Runs on the first global layout of _view, when sizes are measured; overrides should call
        /// base so the listener is removed from the view tree.
        /// </summary>
        protected virtual void OnLayout(object sender, EventArgs e)
        {
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(_layoutListener);
            _layoutListener.Layout -= OnLayout;
        }

        #endregion
    }
}
