/*
 * Shows a map screen that is either a web page or a native Google map, chosen by the runtime type
 * of the view model's MapModel. OnCreateView, and later the bound ContentModel setter, clear the
 * container and build one of the two layouts. The online layout binds a WebView to a URL. The
 * offline layout binds alarm and GPS properties and requests the GoogleMap asynchronously; offline
 * coordinate updates move a marker and extend a polyline only after OnMapReady has run. The camera
 * follows the marker until a gesture turns following off, and OnDestroyView removes the map
 * fragment and disposes the cached views.
 */
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using selmelia.Core;
using selmelia.Core.SelmeliaBox.Fake;
using selmelia.Core.Model;
using selmelia.Core.ViewModels;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using Java.Lang;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Webkit;
using selmelia.Droid.Helpers;
using Com.Google.Maps.Android;
using GoogleMap = Android.Gms.Maps.GoogleMap;
using Orientation = Android.Content.Res.Orientation;

namespace selmelia.Droid.Fragments
{
    [FragmentPresentation]
    public class MapContainerFragment : BaseFragment<MapViewModel>, ViewSwitcher.IViewFactory, IOnMapReadyCallback
    {
        private IMapModel _contentModel;
        /// <summary>
        /// Static, so one reference is shared by every instance of this fragment; each layout
        /// switch overwrites it and OnDestroyView disposes and nulls it.
        /// </summary>
        public static View _view;
        public View _mainView;
        private ViewGroup _container;
        private MapFragment _map;
        private GoogleMap _googleMap;
        private View _overLay;
        private TextView _mapInfoText;
        private PolylineOptions _polylineOptions;
        private Polyline _polyline;
        private ImageSwitcher _imageAlarmSwitcher;
        private Animation _animFadeOut1500;
        private Animation _animFadeIn1500;
        private ImageButton _centerMap;
        private View _alarmButtonLayout;
        private MarkerOptions _markerOptions;
        private Marker _marker;
        private bool _isDestroyed;
        /// <summary>
        /// Initial marker position, and also a value the Coordinate setter ignores, so a model
        /// still reporting it never draws a path point.
        /// </summary>
        private static readonly Coordinate DefaultCoordinate = new Coordinate(51.0680319151917, 13.7599484634338);
        private Guideline _guidelineHorizontalHeading85;
        private Orientation _orientation;
        /// <summary>
        /// LatLng list that is pushed into _polyline.Points whole; UpdatePathOnce appends to it and
        /// the simplification steps replace it.
        /// </summary>
        private IList<LatLng> _newPath = new List<LatLng>();
        /// <summary>
        /// Last known camera zoom; it starts at 15, UpdateCamera resets it to 15, and
        /// GoogleMapOnCameraChange compares each new zoom against it to detect zooming out.
        /// </summary>
        private float _zoom = 15;
        private string _webViewUrl;
        private WebView _webView;
        private SelmeliaWebViewClient _selmeliaWebViewClient;

        public MapContainerFragment()
        {
        }

        /// <summary>
        /// Constructor taking a JNI handle, used by the Xamarin.Android runtime to wrap an existing
        /// Java instance.
        /// </summary>
        public MapContainerFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflation goes into the passed container rather than into a view returned from this
        /// method. For the offline path, _mainView is never assigned in the shown code.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            _container = container;
            // Clears whatever a previous screen left in the shared container before one of the two
            // map layouts is inflated into it.
            _container.RemoveAllViewsInLayout();
            (Activity as Activities.MainView)?._bottomNavigationBar.Menu.GetItem(2).SetChecked(true);

            // Restores the activity's connect and help controls if another screen hid them; the
            // check uses the connect button alone as the marker for all four views.
            if ((Activity as Activities.MainView)._statusBarConnectButton.Visibility == ViewStates.Gone)
            {
                (Activity as Activities.MainView)._statusBarConnectButtonBackground.Visibility = ViewStates.Visible;
                (Activity as Activities.MainView)._statusBarConnectButton.Visibility = ViewStates.Visible;
                (Activity as Activities.MainView)._helpButtonBackground.Visibility = ViewStates.Visible;
                (Activity as Activities.MainView)._helpButtonLayout.Visibility = ViewStates.Visible;
            }

            GetOrientation();

            // The type test on MapModel decides the layout, but the matching typed model
            // (OfflineMapModel or OnlineMapModel) is what gets stored in _contentModel.
            if (ViewModel.MapModel is OfflineMapModel)

            {
                _contentModel = ViewModel.OfflineMapModel;
                SetOffLineMap();
            }
            else
            {
                _contentModel = ViewModel.OnlineMapModel;
                SetOnlineMap();
            }


            return _mainView;
        }

        public IMapModel ContentModel
        {
            get => _contentModel;
            // Bound to the view model's MapModel, so a later change of model type rebuilds the
            // screen in place.
            set
            {
                // Stops a rebind with the same model from inflating the layout again.
                if (Equals(_contentModel, value)) return;

                _contentModel = value;
                if (_contentModel is OfflineMapModel)
                {
                    SetOffLineMap();
                    return;
                }

                SetOnlineMap();
            }
        }

        public void SetOnlineMap()
        {
            // Leaves only the web view layout: the MapFragment that the offline layout created
            // under the map id is taken out of the activity's fragment manager first.
            _container.RemoveAllViews();
            var mapFragment = Activity.FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
            if (mapFragment != null) Activity.FragmentManager.BeginTransaction().Remove(mapFragment).Commit();
            _selmeliaWebViewClient = new SelmeliaWebViewClient();

            _view = this.BindingInflate(Resource.Layout.FragmentMapWebView, _container);
            _webView = _view.FindViewById<WebView>(Resource.Id.WebView);
            _webView.SetWebViewClient(_selmeliaWebViewClient);
            // JavaScript and DOM storage are turned on for the pages loaded through WebViewUrl.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.SetBackgroundColor(Android.Graphics.Color.AliceBlue);
            
            var set = this.CreateBindingSet<MapContainerFragment, MapViewModel>();
            // ContentModel is bound again here, so a switch back to an offline model triggers
            // SetOffLineMap.
            set.Bind(this).For(v => v.ContentModel).To(vm => vm.MapModel);
            set.Bind(this).For(v => v.WebViewUrl).To(vm => vm.OnlineMapModel.MapUrl);
            set.Apply();
        }

        public string WebViewUrl
        {
            get => _webViewUrl;
            set
            {
                // A null URL is ignored and keeps the current page. An empty string loads the
                // bundled error page instead, so the two cases behave differently.
                if (value == null)
                    return;
                _webViewUrl = value;
                if (string.IsNullOrEmpty(_webViewUrl))
                {
                    _webView.LoadUrl("file:///android_asset/ErrorNoBox.html");
                    return;
                }
                _webView.LoadUrl(_webViewUrl);
            }
        }

        private void SetOffLineMap()
        {
            // Order matters here: _markerOptions must exist before GetMapAsync at the end, because
            // OnMapReady returns early while it is null.
            _container.RemoveAllViewsInLayout();

            _markerOptions = new MarkerOptions();

            // InitialMap is async void and is not awaited. MapsInitializer runs on a thread-pool
            // thread while the layout is built on the calling thread.
            InitialMap();
            // An anchor of (0.5, 1.0) puts the bottom centre of the marker icon on its position.
            _markerOptions.Anchor(0.5f, 1.0f);
            _markerOptions.SetPosition(new LatLng(DefaultCoordinate.Latitude, DefaultCoordinate.Longitude));
            (Activity as Activities.MainView)?._bottomNavigationBar.Menu.GetItem(2).SetChecked(true);

            _animFadeOut1500 = AnimationUtils.LoadAnimation(_container.Context, Resource.Animation.fade_out_1500);

            _animFadeIn1500 = AnimationUtils.LoadAnimation(_container.Context, Resource.Animation.fade_in_1500);

            // If inflation throws, the offline map is not built and the FindViewById calls below
            // are skipped.
            try
            {
                _view = (ViewGroup) this.BindingInflate(Resource.Layout.FragmentMap, _container);
            }
            catch (System.Exception)
            {
                return;
            }

            _overLay = _view.FindViewById<View>(Resource.Id.overlay);
            _mapInfoText = _view.FindViewById<TextView>(Resource.Id.mapInfoText);
            _alarmButtonLayout = _view.FindViewById<View>(Resource.Id.alarmButtonLayout);
            _centerMap = _view.FindViewById<ImageButton>(Resource.Id.centerMap);
            _imageAlarmSwitcher = _view.FindViewById<ImageSwitcher>(Resource.Id.imageAlarmSwitcher);
            _imageAlarmSwitcher.InAnimation = _animFadeIn1500;
            _imageAlarmSwitcher.OutAnimation = _animFadeOut1500;

            // Makes the switcher call MakeView for each child it needs, so every alarm image is an
            // ImageView scaled with FitCenter.
            _imageAlarmSwitcher.SetFactory(this);

            _guidelineHorizontalHeading85 = _view.FindViewById<Guideline>(Resource.Id.guidelineHorizontalHeading85);

            // Applies portrait or landscape sizing before the bindings first set the alarm image.
            SetLayoutToOrientation(_orientation);

            _newPath = new List<LatLng>();

            var set = this.CreateBindingSet<MapContainerFragment, MapViewModel>();
            set.Bind(this).For(v => v.ContentModel).To(vm => vm.MapModel);
            // IsDemoMode is bound ahead of Coordinates because the Coordinates setter reads it to
            // decide whether to clear the demo route.
            set.Bind(this).For(v => v.IsDemoMode).To(vm => vm.OfflineMapModel.ShowDemoModeHint);
            set.Bind(this).For(v => v.Coordinates).To(vm => vm.OfflineMapModel.Coordinates);
            set.Bind(this).For(v => v.Coordinate).To(x => x.OfflineMapModel.GpsCoordinate);
            set.Bind(_mapInfoText).For(x => x.Text).To(x => x.OfflineMapModel.GpsAvailableInfo);
            set.Bind(this).For(v => v.IsActivated).To(x => x.OfflineMapModel.IsActivated);
            set.Bind(this).For(v => v.CanSetAlarm).To(x => x.OfflineMapModel.CanSetAlarm);
            set.Bind(_alarmButtonLayout).For(BindingNames.Click).To(vm => vm.OfflineMapModel.ToggleIsActivatedCommand);
            set.Bind(_centerMap).To(x => x.OfflineMapModel.CenterMapCommand);
            // The overlay is visible while the model reports GPS as unavailable, through the
            // bool-to-visibility converter.
            set.Bind(_overLay).For(x => x.Visibility).To(x => x.OfflineMapModel.GpsIsNotAvailable)
                .WithConversion(Converters.BoolToVisibilityStatesConverter, null);
            set.Bind(this).For(v => v.ShouldFollowPin).To(x => x.OfflineMapModel.ShouldFollowPin);
            set.Apply();

            // The MapFragment comes from the layout just inflated; OnMapReady on this class is
            // called back once the map is available.
            _map = Activity.FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
            _map.GetMapAsync(this);
        }

        private async void InitialMap()
        {
            await Task.Run(() => MapsInitializer.Initialize(Android.App.Application.Context));
        }

        private void SetLayoutToOrientation(Orientation orientation)
        {
            // Tests the _orientation field, not the argument; callers refresh that field through
            // GetOrientation first. Portrait sets the guideline to 0.95 and a switcher height of
            // 55 through ToPx, while any other orientation sets 0.9 and 45.
            if (_orientation == Orientation.Portrait)
            {
                _guidelineHorizontalHeading85.SetGuidelinePercent(0.95f);
                _imageAlarmSwitcher.LayoutParameters.Height = 55.ToPx();
            }
            else
            {
                _guidelineHorizontalHeading85.SetGuidelinePercent(0.9f);
                _imageAlarmSwitcher.LayoutParameters.Height = 45.ToPx();
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            GetOrientation();
            // Only the offline layout has the guideline and switcher that SetLayoutToOrientation
            // resizes.
            if (ViewModel.MapModel is OfflineMapModel)
            {
                SetLayoutToOrientation(newConfig.Orientation);
            }
        }

        public void GetOrientation()
        {
            Configuration configuration = Resources.Configuration;
            _orientation = configuration.Orientation;
        }

        public void DeleteOldDemoGpsRoute()
        {
            // Without a polyline the map was never ready, so there is no route to clear.
            if (_polyline != null)
            {
                _polyline.Remove();
                _polyline.Points.Clear();
                // Clear removes the marker as well, so the marker is added back from
                // _markerOptions. Its position is the one in the options, DefaultCoordinate, until
                // the next UpdateMarker.
                _googleMap.Clear();
                _marker = _googleMap.AddMarker(_markerOptions);
                _polylineOptions = _polylineOptions ?? new PolylineOptions();

                _newPath.Clear();
                _polylineOptions = new PolylineOptions();
                // A fresh polyline and an empty _newPath start the next demo route from nothing;
                // UpdateCamera then centres on the re-added marker.
                _polyline = _googleMap.AddPolyline(_polylineOptions);

                UpdateCamera(_coordinate);
            }
        }

        public bool IsDemoMode { get; set; }

        public bool ShouldFollowPin
        {
            get => _shouldFollowPin;
            set
            {
                _shouldFollowPin = value;
                // Turning following on recentres at once on the current marker; turning it off
                // leaves the camera where it is.
                if (_shouldFollowPin)
                {
                    UpdateCamera(_coordinate);
                }
            }
        }

        public bool IsActivated
        {
            get => _isActivated;
            set
            {
                // The image only swaps on a real change, so a repeated value does not replay the
                // fade animation.
                if (_isActivated == value) return;
                _isActivated = value;
                _imageAlarmSwitcher.SetImageResource(_isActivated
                    ? Resource.Mipmap.Activated_15_Percent
                    : Resource.Mipmap.Not_Activated_15_Percent);
            }
        }

        public bool CanSetAlarm
        {
            get => _canSetAlarm;
            set
            {
                _canSetAlarm = value;
                // When the alarm cannot be set, the switcher shows the inactive image and ignores
                // input. Re-enabling it restores the activated or not-activated image from the
                // last IsActivated value.
                if (_canSetAlarm == false)
                {
                    _imageAlarmSwitcher.SetImageResource(Resource.Mipmap.Not_Activated_Inactive_15_Percent);
                    _imageAlarmSwitcher.Enabled = false;
                    return;
                }

                _imageAlarmSwitcher.Enabled = true;
                _imageAlarmSwitcher.SetImageResource(_isActivated
                    ? Resource.Mipmap.Activated_15_Percent
                    : Resource.Mipmap.Not_Activated_15_Percent);
            }
        }

        public View MakeView()
        {
            ImageView imageView = new ImageView(Android.App.Application.Context);
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);
            return imageView;
        }

        private bool _shouldFollowPin;
        private bool _isActivated;
        private bool _canSetAlarm;
        private Coordinate _coordinate;
        private IList<Coordinate> _coordinates;
        /// <summary>
        /// Becomes true on the first UpdatePathOnce call, so the path is rebuilt from the model's
        /// full history only once per fragment instance.
        /// </summary>
        private bool _isFirstPathUpdate;
        private bool _isMapReady;
        private VisibleRegion _visibleRegion;

        public Coordinate Coordinate
        {
            get => _coordinate;
            set
            {
                // A null value or one equal to the current coordinate by == is ignored.
                if (_coordinate == value || value == null)
                    return;
                _coordinate = value;
                if (!_coordinate.Equals(DefaultCoordinate))
                {
                    // Before OnMapReady the coordinate is only stored. Once the map is ready, the
                    // next coordinate extends the path and moves the marker.
                    if (_isMapReady)
                    {
                        UpdatePathOnce(_coordinate);
                        UpdateMarker(_coordinate);
                        if (!_isFirstPathUpdate)
                        {
                            _isFirstPathUpdate = true;
                        }
                    }

                    if (ShouldFollowPin)
                    {
                        UpdateCamera(_coordinate);
                    }
                }
            }
        }

        public IList<Coordinate> Coordinates
        {
            get => _coordinates;
            set
            {
                if (value == null)
                {
                    return;
                }

                _coordinates = value;
                // In demo mode, once the list reaches DemoGpsCoordinateSensor.ValueCount entries
                // the drawn route is wiped, so each demo run starts a new line.
                if (_coordinates.Count >= DemoGpsCoordinateSensor.ValueCount && IsDemoMode)
                {
                    DeleteOldDemoGpsRoute();
                }
            }
        }

        /// <summary>
        /// Centres on the marker's position rather than on the location argument; the argument only
        /// gates the move. The zoom is forced back to 15.
        /// </summary>
        private void UpdateCamera(Coordinate location)
        {
            if (location == null || _marker == null)
            {
                return;
            }

            if (_googleMap == null)
            {
                return;
            }

            _zoom = 15;
            var cu = CameraUpdateFactory.NewLatLngZoom(_marker.Position, _zoom);
            _googleMap.MoveCamera(cu);
        }

        private void UpdateMarker(Coordinate location)
        {
            if (location == null || !_isMapReady)
            {
                App.Log.Trace("map not ready");
                return;
            }

            _marker.Position = new LatLng(location.Latitude, location.Longitude);
        }

        /// <summary>
        /// On the first call the path is rebuilt from every coordinate in the model. Above 2500
        /// points it is simplified with a tolerance of 50, for example 3000 stored points giving
        /// far fewer. Later calls only append the new point.
        /// </summary>
        private void UpdatePathOnce(Coordinate path)
        {
            if (!_isFirstPathUpdate)
            {
                _isFirstPathUpdate = true;
                if (!_isMapReady)
                {
                    return;
                }

                _newPath = ViewModel.OfflineMapModel.Coordinates.Aggregate(new List<LatLng>(),
                               (current, coordinate) =>
                               {
                                   current.Add(new LatLng(coordinate.Latitude, coordinate.Longitude));
                                   return current;
                               }) ?? new List<LatLng>();

                if (_newPath.Count > 2500)
                {
                    _newPath = PolyUtil.Simplify(_newPath, 50);
                }
            }

            _newPath.Add(new LatLng(path.Latitude, path.Longitude));

            // Each time the path length is a multiple of 1000, for example after the 1000th or
            // 2000th point, _newPath is replaced by a simplification with tolerance 100. That
            // simplification starts from the polyline's current points, not from _newPath, so the
            // point just appended is not included.
            if (_newPath.Count % 1000 == 0 && _coordinates.Count != 0)
            {
                App.Log.Trace($" points before: {_polyline.Points.Count}   ");
                _newPath = PolyUtil.Simplify(_polyline.Points, 100);
                App.Log.Trace($" points: {_polyline.Points.Count}  ");
            }



            // Limits the camera target to the region visible right now, after each new point.
            _visibleRegion = _googleMap.Projection.VisibleRegion;
            _googleMap.SetLatLngBoundsForCameraTarget(_visibleRegion.LatLngBounds);
            if (_polyline != null)
            {
                _polyline.Points = _newPath;
            }
        }

        /// <summary>
        /// The argument only gates the call: null, empty, or a map that is not ready leaves the
        /// polyline untouched. The points themselves come from OfflineMapModel.Coordinates.
        /// </summary>
        private void UpdatePath(IList<Coordinate> path)
        {
            if (path == null || path.Count == 0)
                return;
            if (!_isMapReady) return;
            _newPath = ViewModel.OfflineMapModel.Coordinates.Aggregate(new List<LatLng>(), (current, coordinate) =>
                           {
                               current.Add(new LatLng(coordinate.Latitude, coordinate.Longitude));
                               return current;
                           }) ?? new List<LatLng>();

            _polyline.Points = _newPath;
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // _markerOptions is only set in SetOffLineMap and nulled in OnDestroyView, so a
            // callback arriving outside the offline layout is ignored.
            if (_markerOptions == null)
            {
                return;
            }

            _isMapReady = true;
            _googleMap = googleMap;
            _googleMap.CameraMoveStarted += MapOnCameraMoveStarted;
            _googleMap.CameraChange += GoogleMapOnCameraChange;

            // The marker and polyline exist only from here on; UpdateCamera and
            // DeleteOldDemoGpsRoute depend on them not being null.
            _marker = _googleMap.AddMarker(_markerOptions);
            _polylineOptions = _polylineOptions ?? new PolylineOptions();
            _polyline = _googleMap.AddPolyline(_polylineOptions);

            googleMap.UiSettings.MapToolbarEnabled = false;
            // _coordinate may still be null here, in which case UpdateMarker and UpdateCamera
            // return. The explicit MoveCamera that follows still centres the map on the marker at
            // the current _zoom.
            UpdateMarker(_coordinate);
            UpdateCamera(_coordinate);
            var cu = CameraUpdateFactory.NewLatLngZoom(_marker.Position, _zoom);
            _googleMap.MoveCamera(cu);
        }

        private void GoogleMapOnCameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            // Only zooming out below the previous zoom simplifies the line, with a tolerance of
            // 100; zooming in keeps every point. The new zoom is stored either way for the next
            // comparison.
            if (e.Position.Zoom < _zoom && _polyline.Points.Count > 0)
            {
                App.Log.Trace($" points before: {_polyline.Points.Count}   ");
                _newPath = PolyUtil.Simplify(_polyline.Points, 100);
                App.Log.Trace($" points: {_polyline.Points.Count}  ");

                _polyline.Points = _newPath;
            }

            _zoom = e.Position.Zoom;
        }

        private void MapOnCameraMoveStarted(object sender, GoogleMap.CameraMoveStartedEventArgs e)
        {
            //if it is user activity then set focus off
            if (e.Reason == 1)
            {
                ShouldFollowPin = false;
                _zoom = 15;
                ViewModel.OfflineMapModel.ShouldFollowPin = _shouldFollowPin;
            }
        }

        public override void OnDestroyView()
        {
            _isDestroyed = true;
            var mapFragment = Activity.FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
            // Removing the MapFragment by id keeps it from surviving into the next inflation of
            // this screen.
            if (mapFragment != null) Activity.FragmentManager.BeginTransaction().Remove(mapFragment).Commit();

            base.OnDestroyView();

            // Resets following in the model so the map centres on the pin when the screen is shown
            // again.
            if (ViewModel.OfflineMapModel != null)
                ViewModel.OfflineMapModel.ShouldFollowPin = true;

            // Each cached view and map object is disposed and nulled, so later calls find null.
            // For example, UpdateCamera returns early once _googleMap is null.
            if (_view != null)
            {
                _view.Dispose();
                _view = null;
            }

            if (_map != null)
            {
                _map.Dispose();
                _map = null;
            }

            if (_googleMap != null)
            {
                _googleMap.Dispose();
                _googleMap = null;
            }

            if (_overLay != null)
            {
                _overLay.Dispose();
                _overLay = null;
            }

            if (_polylineOptions != null)
            {
                _polylineOptions.Dispose();
                _polylineOptions = null;
            }

            if (_polyline != null)
            {
                _polyline.Dispose();
                _polyline = null;
            }

            if (_mapInfoText != null)
            {
                _mapInfoText.Dispose();
                _mapInfoText = null;
            }

            if (_imageAlarmSwitcher != null)
            {
                _imageAlarmSwitcher.Dispose();
                _imageAlarmSwitcher = null;
            }

            if (_animFadeOut1500 != null)
            {
                _animFadeOut1500.Dispose();
                _animFadeOut1500 = null;
            }

            if (_animFadeIn1500 != null)
            {
                _animFadeIn1500.Dispose();
                _animFadeIn1500 = null;
            }

            if (_animFadeOut1500 != null)
            {
                _animFadeOut1500.Dispose();
                _animFadeOut1500 = null;
            }

            if (_centerMap != null)
            {
                _centerMap.Dispose();
                _centerMap = null;
            }

            if (_alarmButtonLayout != null)
            {
                _alarmButtonLayout.Dispose();
                _alarmButtonLayout = null;
            }

            if (_markerOptions != null)
            {
                _markerOptions.Dispose();
                _markerOptions = null;
            }
        }
    }
}
