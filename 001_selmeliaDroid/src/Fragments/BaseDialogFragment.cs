/*
 * Provides a base dialog fragment that inflates its content through MvvmCross binding and records
 * sizes once layout has happened. InflateContentView and GetChild each attach a global layout
 * listener to the view they create. On the first layout pass, OnLayout or OnLayoutChild removes
 * that listener. OnLayoutChild also copies the recycler view's size into the public height and
 * width fields.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using selmelia.Core.ViewModels;
using selmelia.Droid.Events;
using selmelia.Droid.GestureListeners;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace selmelia.Droid.Fragments
{
    public abstract class BaseDialogFragment<T> : MvxDialogFragment<T> where T : class, IMvxViewModel
    {
        View view;
        MvxRecyclerView childView;
        LayoutListener layoutListener;
        LayoutListener layoutListenerChild;

        /// <summary>
        /// Resolved from the IoC container on every access, so it returns whichever activity is on
        /// top at that moment.
        /// </summary>
        protected Activity TopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
        /// <summary>
        /// Both sizes come from the display metrics, so they give the whole screen in pixels, not
        /// the dialog's size.
        /// </summary>
        public int ViewHeight => Resources.DisplayMetrics.HeightPixels;

        public int ViewWidth => Resources.DisplayMetrics.WidthPixels;

        protected BaseDialogFragment() { }
        protected BaseDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Stores the inflated view in the field that OnLayout reads, so it must run before that
        /// callback can fire.
        /// </summary>
        protected View InflateContentView(int resourceId, ViewGroup viewGroup)
        {
            view = this.BindingInflate(resourceId, viewGroup);

            layoutListener = new LayoutListener();
            layoutListener.Layout += OnLayout;
            view.ViewTreeObserver.AddOnGlobalLayoutListener(layoutListener);

            return view;
        }

        /// <summary>
        /// The id must name an MvxRecyclerView inside parent; if FindViewById finds nothing,
        /// registering the listener throws a NullReferenceException.
        /// </summary>
        protected virtual MvxRecyclerView GetChild(int resourceId, View parent)
        {
            childView = parent.FindViewById<MvxRecyclerView>(resourceId);

            layoutListenerChild = new LayoutListener();
            layoutListenerChild.Layout += OnLayoutChild;
            childView.ViewTreeObserver.AddOnGlobalLayoutListener(layoutListenerChild);

            return childView;
        }

        /// <summary>
        /// Both stay 0 until the child view's first global layout has been handled.
        /// </summary>
        public int height;
        public int width;
        protected virtual void OnLayoutChild(object sender, EventArgs e)
        {
            // Removing the listener first limits the callback to one run, since global layout
            // fires on every layout pass.
            childView.ViewTreeObserver.RemoveOnGlobalLayoutListener(layoutListenerChild);
            height = childView.Height;
            width = childView.Width;

            layoutListenerChild.Layout -= OnLayout;
        }

        protected virtual void OnLayout(object sender, EventArgs e)
        {
            view.ViewTreeObserver.RemoveOnGlobalLayoutListener(layoutListener);
            var height = view.Height;
            var width = view.Width;

            layoutListener.Layout -= OnLayout;
        }
    }
}
