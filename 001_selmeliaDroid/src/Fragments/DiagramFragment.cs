/*
 * Shows the diagrams screen inside the main activity and picks its layout by device orientation.
 * Portrait shows a bound list of bar diagrams, and landscape shows a pager of curve diagrams with
 * left and right arrows. OnCreateView builds one mode, and OnConfigurationChanged clears the
 * bindings and rebuilds the other mode in the same container. In landscape, pager child changes
 * and arrow clicks decide which DiagramLayout views get data updates: those whose left axis title
 * matches the current page's model. The pager position is saved to settings when the view is
 * destroyed and restored when landscape is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model.Diagram;
using selmelia.Core.ViewModels;
using selmelia.Droid.Activities;
using selmelia.Droid.Adapter;
using selmelia.Droid.Adapter.ViewPager;
using selmelia.Droid.Converter;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using selmelia.Core.Helpers;
using Orientation = Android.Content.Res.Orientation;

namespace selmelia.Droid.Fragments
{
    [FragmentPresentation]
    public class DiagramFragment : BaseFragment<DiagramsViewModel>, View.IOnTouchListener
    {
        /// <summary>
        /// Kept from OnCreateView so OnConfigurationChanged can swap the layout in place without
        /// recreating the fragment.
        /// </summary>
        private ViewGroup _container;
        /// <summary>
        /// Set by GetOrientation on creation and by OnConfigurationChanged afterwards.
        /// </summary>
        private Orientation orientation;

        private ImageView arrowRight;
        private ImageView arrowLeft;

        #region CustomClassObjects

        /// <summary>
        /// Assigned only in SetLandscapeMode, so it stays null when the fragment has only been
        /// shown in portrait.
        /// </summary>
        private ViewPagerWithAdapter _viewPagerWithAdapterDiagram;

        #endregion

        #region Binding

        private MvxFluentBindingDescriptionSet<DiagramFragment, DiagramsViewModel> _bindingPortait;
        private MvxFluentBindingDescriptionSet<DiagramFragment, DiagramsViewModel> _bindingLandscape;

        #endregion

        private TextView _demoModusHint;
        /// <summary>
        /// Cache of the DiagramLayout views found in the pager. SetAllDiagramOffUpdate iterates it,
        /// so it must not be null while those helpers run.
        /// </summary>
        private List<DiagramLayout> _listDiagramLayout;

        public DiagramFragment()
        {

        }
        
        public DiagramFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _container = container;
            // The container is emptied before the new layout is returned, so views from an earlier
            // layout do not stay in it.
            _container.RemoveAllViews();
            (Activity as MainView)?._bottomNavigationBar.Menu.GetItem(1).SetChecked(true);

            // Activity is cast to MainView directly here, so this fragment assumes it is hosted by
            // MainView. If the connect button is hidden, it is shown together with the help button
            // and their backgrounds.
            if (((MainView)Activity)._statusBarConnectButton.Visibility == ViewStates.Gone)
            {
                ((MainView)Activity)._statusBarConnectButtonBackground.Visibility = ViewStates.Visible;
                ((MainView)Activity)._statusBarConnectButton.Visibility = ViewStates.Visible;
                ((MainView)Activity)._helpButtonBackground.Visibility = ViewStates.Visible;
                ((MainView)Activity)._helpButtonLayout.Visibility = ViewStates.Visible;

            }

            GetOrientation();

            // Starts empty so any switch-off pass that runs before the pager has children iterates
            // nothing.
            _listDiagramLayout = new List<DiagramLayout>();

            if (orientation == Orientation.Portrait)
                return SetPortraitMode();
            else
                return SetLandscapeMode();
        }

        /// <summary>
        /// Binds the adapter's items to BarDiagrams and item taps to ShowSensorDetailsCommand. The
        /// demo hint's visibility follows ShowDemoModeHint through the bool-to-visibility
        /// converter.
        /// </summary>
        private View SetPortraitMode()
        {
            var view = this.BindingInflate(Resource.Layout.portrait_mode_diagram, null);

            var diagramViews = view.FindViewById<MvxRecyclerView>(Resource.Id.list_diagrams);

            DiagramBarChartAdapter diagramBarChartAdapter = new DiagramBarChartAdapter((IMvxAndroidBindingContext)BindingContext);

            _demoModusHint = view.FindViewById<TextView>(Resource.Id.demoModeHint);
            _demoModusHint.Text = selmelia.Core.Resources.Strings.VehicleContinueWithDemoMode;

            _bindingPortait = this.CreateBindingSet<DiagramFragment, DiagramsViewModel>();

            diagramViews.Adapter = diagramBarChartAdapter;

            _bindingPortait.Bind(diagramBarChartAdapter).For(x => x.ItemsSource).To(x => x.BarDiagrams);
            _bindingPortait.Bind(diagramBarChartAdapter).For(x => x.ItemClick).To(x => x.ShowSensorDetailsCommand);
            _bindingPortait.Bind(_demoModusHint).For(x => x.Visibility).To(x => x.ShowDemoModeHint).WithConversion(Converters.BoolToVisibilityStatesConverter);
            _bindingPortait.Apply();

            return view;
        }

        /// <summary>
        /// Builds the pager bound to CurveDiagrams and wires the arrows. It then restores the saved
        /// page and subscribes to child add and remove events, which keep the update focus current.
        /// </summary>
        private View SetLandscapeMode()
        {
            var view = this.BindingInflate(Resource.Layout.landscape_mode_diagram, null);

            _viewPagerWithAdapterDiagram = view.FindViewById<ViewPagerWithAdapter>(Resource.Id.viewPagerCustomAdapterDiagram);
            _viewPagerWithAdapterDiagram.Adapter = new DiagramViewPagerAdapter(Context, (IMvxAndroidBindingContext)BindingContext);

            _demoModusHint = view.FindViewById<TextView>(Resource.Id.demoModeHint);
            _demoModusHint.Text = selmelia.Core.Resources.Strings.VehicleContinueWithDemoMode;

            _bindingLandscape = this.CreateBindingSet<DiagramFragment, DiagramsViewModel>();
            _bindingLandscape.Bind(_viewPagerWithAdapterDiagram).For(x => x.ItemsSource).To(x => x.CurveDiagrams);
            _bindingLandscape.Bind(_demoModusHint).For(x => x.Visibility).To(x => x.ShowDemoModeHint).WithConversion(Converters.BoolToVisibilityStatesConverter);
            _bindingLandscape.Apply();

            arrowRight = view.FindViewById<ImageView>(Resource.Id.arrowRightDiagram);
            arrowLeft = view.FindViewById<ImageView>(Resource.Id.arrowLeftDiagram);

            arrowRight.Click += ArrowRight_Click;
            arrowLeft.Click += ArrowLeft_Click;

            // Each arrow is hidden when the restored page is at its end. With 3 pages and a saved
            // position of 2, only the right arrow is hidden. With a single page, both arrows are
            // hidden.
            _viewPagerWithAdapterDiagram.CurrentItem = Core.Helpers.Settings.DiagramCurvePosition;

            if (_viewPagerWithAdapterDiagram.CurrentItem == 0)
                arrowLeft.Visibility = ViewStates.Gone;

            if (_viewPagerWithAdapterDiagram.CurrentItem == _viewPagerWithAdapterDiagram.Adapter.Count - 1)
                arrowRight.Visibility = ViewStates.Gone;


            _viewPagerWithAdapterDiagram.ChildViewAdded += ChildViewAdded;
            _viewPagerWithAdapterDiagram.ChildViewRemoved += ChildViewRemoved;

            return view;
        }

        /// <summary>
        /// Turns updates off on the old cache first, then rescans the pager so a newly created page
        /// is included before the focus is applied.
        /// </summary>
        private void ChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            SetAllDiagramOffUpdate();
            _listDiagramLayout = _viewPagerWithAdapterDiagram.FindViewsByType<DiagramLayout>();
            SetFocusDiagramOnUpdate();
        }

        private void ChildViewRemoved(object sender, ViewGroup.ChildViewRemovedEventArgs e)
        {
            SetAllDiagramOffUpdate();
            SetFocusDiagramOnUpdate();
            _viewPagerWithAdapterDiagram.FindViewsByType<DiagramLayout>();
        }

        /// <summary>
        /// Bindings from the old layout are cleared before a new binding set is created. Otherwise
        /// the old views would stay bound to the view model.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            orientation = newConfig.Orientation;
            //Unbind again because of orientation change
            BindingContext.ClearAllBindings();
            _container.RemoveAllViewsInLayout();
            if (orientation == Orientation.Portrait)
            {
                // Stops updates on the landscape diagrams still held in the cache, because the
                // portrait layout replaces them.
                SetAllDiagramOffUpdate();
                _container.AddView(SetPortraitMode());
            }
            else if (orientation == Orientation.Landscape)
            {
                _container.AddView(SetLandscapeMode());
            }
        }

        /// <summary>
        /// Moves one page back with animation and moves the update focus.
        /// </summary>
        private void ArrowLeft_Click(object sender, EventArgs e)
        {
            //Choose the diagram via left side
            if (_viewPagerWithAdapterDiagram.CurrentItem != 0)
            {
                _viewPagerWithAdapterDiagram.SetCurrentItem(_viewPagerWithAdapterDiagram.CurrentItem - 1, true);

                SetFocusDiagramOnUpdate();

                if (arrowRight.Visibility == ViewStates.Gone)
                    arrowRight.Visibility = ViewStates.Visible;

                // CurrentItem already holds the new index here. Going from page 1 to page 0 gives
                // 0 - 1 < 0, so the left arrow is hidden.
                if (_viewPagerWithAdapterDiagram.CurrentItem - 1 < 0 && arrowLeft.Visibility != ViewStates.Gone)
                    arrowLeft.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Moves one page forward; the right arrow is re-checked the same way as the left one.
        /// </summary>
        private void ArrowRight_Click(object sender, EventArgs e)
        {
            //Choose the diagram via right side
            if (_viewPagerWithAdapterDiagram.CurrentItem != _viewPagerWithAdapterDiagram.Adapter.Count - 1)
            {
                _viewPagerWithAdapterDiagram.SetCurrentItem(_viewPagerWithAdapterDiagram.CurrentItem + 1, true);

                SetFocusDiagramOnUpdate();

                if (arrowLeft.Visibility == ViewStates.Gone)
                    arrowLeft.Visibility = ViewStates.Visible;

                // With 3 pages, going from page 1 to page 2 gives 2 + 1 == 3, so the right arrow
                // is hidden.
                if (_viewPagerWithAdapterDiagram.CurrentItem + 1 == _viewPagerWithAdapterDiagram.Adapter.Count && arrowRight.Visibility == ViewStates.Visible)
                    arrowRight.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Turns every cached diagram off, then turns on those whose left axis title equals the
        /// title of the current page's curve model. If the current index is not below the item
        /// count, it returns before rescanning. Otherwise it rescans the pager at the end, so the
        /// matching uses the cache from before this call.
        /// </summary>
        private void SetFocusDiagramOnUpdate()
        {
            if (_viewPagerWithAdapterDiagram.ItemsSource != null)
            {
                SetAllDiagramOffUpdate();

                // Guards ElementAt against an index past the end, for example while the bound list
                // is shorter than the restored position.
                if (_viewPagerWithAdapterDiagram.ItemsSource.Count() > _viewPagerWithAdapterDiagram.CurrentItem)
                {
                    foreach (DiagramLayout diagramLayout in _listDiagramLayout)
                    {
                        if (((DiagramCurveModel)_viewPagerWithAdapterDiagram.ItemsSource.ElementAt(_viewPagerWithAdapterDiagram.CurrentItem)).YAxisLeft.AxisTitle
                                                .Equals(diagramLayout.LeftAxis.AxisTitle))
                            diagramLayout.UpdateData = true;
                        else
                            diagramLayout.UpdateData = false;
                    }
                }
                else
                    return;
            }
            else
                SetAllDiagramOffUpdate();

            _listDiagramLayout = _viewPagerWithAdapterDiagram.FindViewsByType<DiagramLayout>();
        }

        /// <summary>
        /// Clears the update flag on every cached layout.
        /// </summary>
        private void SetAllDiagramOffUpdate()
        {
            foreach (DiagramLayout diagramLayout in _listDiagramLayout)
                diagramLayout.UpdateData = false;
        }

        /// <summary>
        /// Reads the orientation from the current resource configuration; OnCreateView uses it to
        /// choose the layout.
        /// </summary>
        public void GetOrientation()
        {
            Configuration configuration = Resources.Configuration;
            orientation = configuration.Orientation;
        }

        /// <summary>
        /// Returns false, so any touch passed here is left unconsumed for other handlers.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// The method is async void, so OnDestroyView does not wait for it. The page index is read
        /// and written to settings inside Task.Run.
        /// </summary>
        private async void SaveDiagramPosition()
        {
            if (_viewPagerWithAdapterDiagram != null)
            {
                await Task.Run<int>(() =>
                {
                    int currentItem = _viewPagerWithAdapterDiagram.CurrentItem;
                    Core.Helpers.Settings.DiagramCurvePosition = currentItem;
                    return currentItem;
                });
            }
        }

        /// <summary>
        /// Arrow handlers exist only after landscape was built, so a non-null right arrow is the
        /// sign to unsubscribe both. Diagram updates must be switched off before the cache is set
        /// to null.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            //Clean up references from the landscape view
            if (arrowRight != null)
            {
                arrowRight.Click -= ArrowRight_Click;
                arrowLeft.Click -= ArrowLeft_Click;
            }

            SaveDiagramPosition();

            if (_viewPagerWithAdapterDiagram != null)
                SetAllDiagramOffUpdate();

            _listDiagramLayout = null;
        }
    }
}
