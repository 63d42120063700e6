/*
 * Abstract base for vehicle detail tiles: it inflates a shared container layout with a heading,
 * exposes the heading text as Title, and lets subclasses place their own content in the
 * container's content area through SetChildView. Clicks on the tile go to the virtual OnClicked,
 * which does nothing unless a subclass overrides it.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace selmelia.Droid.CustomControls
{
    public abstract class BaseVehicleDetailView : RelativeLayout
    {
        TextView _titleView;

        public BaseVehicleDetailView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        private void Init(Context context, IAttributeSet attrs)
        {
            // The layout is inflated without a parent and then added, so the container becomes
            // this layout's child.
            View view = ((LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.VehicleDetailContainerView, null);
            _titleView = view.FindViewById<TextView>(Resource.Id.heading);

            AddView(view);
            this.Click += OnDetailViewClicked;
        }

        private void OnDetailViewClicked(object sender, EventArgs e)
        {
            OnClicked();
        }

        protected virtual void OnClicked() 
        {
        }

        public string Title
        {
            get => _titleView.Text;
            set => _titleView.Text = value;
        }

        /// <summary>
        /// Looks up the content area inside the added container, so it works only after Init has
        /// run; subclasses call it from their own constructors.
        /// </summary>
        protected void SetChildView(View childView)
        {
            var container = FindViewById<RelativeLayout>(Resource.Id.ContentLayout);
            container.AddView(childView);
        }

    }
}
