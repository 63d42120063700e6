/*
 * Shows the live analog instruments as paged dials: one big pager in portrait, a big and a small
 * pager in the "1_2" portrait layout, and one pager plus a digital instrument list in landscape.
 * Every layout is sized from the screen dimensions that MainView detects. While those are still
 * -1, nothing is built: the fragment subscribes to OnGlobalLayoutSizeMessage and builds the layout
 * into the parent container once the message arrives. Orientation changes clear all bindings and
 * rebuild the matching layout. Each pager's page index is restored from Settings on build and
 * resume, and written back in OnDestroyView.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using selmelia.Core;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels;
using selmelia.Droid.Activities;
using selmelia.Droid.Adapter;
using selmelia.Droid.Adapter.ViewPager;
using selmelia.Droid.Infrastructure;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using System;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Model.Instruments;
using selmelia.Core.Helpers;
using selmelia.Droid.Converter;
using selmelia.Core.Messages;
using Orientation = Android.Content.Res.Orientation;

namespace selmelia.Droid.Fragments
{
    /// <summary>
    /// Uses LiveViewModel as its binding source, and fills the container itself instead of relying
    /// only on the view returned from OnCreateView.
    /// </summary>
    [FragmentPresentation]
    public class Analog_Instruments_Fragment : BaseFragment<LiveViewModel>
    {
        /// <summary>
        /// Set only by the landscape layout, where it lists the digital instruments.
        /// </summary>
        MvxRecyclerView _recycleDigital;

        /// <summary>
        /// Root views returned by the portrait and landscape builders; each build replaces the
        /// previous one.
        /// </summary>
        View _viewPortrait, _viewLandscape;
        /// <summary>
        /// Parent passed to OnCreateView; later rebuilds clear it and add the new layout to it
        /// directly.
        /// </summary>
        ViewGroup _container;

        /// <summary>
        /// Read again before every build, so it always matches the layout being created.
        /// </summary>
        Orientation _orientation;

        /// <summary>
        /// Non-null while the fragment waits for MainView to report a size; disposed and replaced
        /// so that only one subscription is kept.
        /// </summary>
        MvxSubscriptionToken _onGlobalLayoutSizeMessageToken;

        /// <summary>
        /// The two portrait pagers and the landscape pager are not cleared on rotation, so after
        /// switching layouts the fields from the other orientation still hold their last pagers.
        /// </summary>
        ViewPagerWithAdapter _viewPagerWithAdapterBigAnalog;
        ViewPagerWithAdapter _viewPagerWithAdapterSmallAnalog;
        ViewPagerWithAdapter _viewPageranalogLandscape;

        TextView _demoModusHint;

        /// <summary>
        /// Screen density (pixels per dp), read once from the application context when the fragment
        /// is created.
        /// </summary>
        float _scale = Android.App.Application.Context.Resources.DisplayMetrics.Density;

        #region LifeCycle

        public Analog_Instruments_Fragment()
        {

        }

        /// <summary>
        /// Reads the current configuration's orientation into _orientation; the layout choices in
        /// OnCreateView, OnResume and the message handler all follow this value.
        /// </summary>
        private void GetOrientation()
        {
            var configuration = Resources.Configuration;
            _orientation = configuration.Orientation;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Keeps the fragment instance across activity re-creation, so its fields survive.
            RetainInstance = true;

            _container = container;

            base.OnCreateView(inflater, container, savedInstanceState);

            (Activity as MainView)?._bottomNavigationBar.Menu.GetItem(0).SetChecked(true);

            // When the status bar connect button is hidden, it is shown again together with its
            // background and the help button controls.
            if ((Activity as MainView)._statusBarConnectButton.Visibility == ViewStates.Gone)
            {
                (Activity as MainView)._statusBarConnectButtonBackground.Visibility = ViewStates.Visible;
                (Activity as MainView)._statusBarConnectButton.Visibility = ViewStates.Visible;
                (Activity as MainView)._helpButtonBackground.Visibility = ViewStates.Visible;
                (Activity as MainView)._helpButtonLayout.Visibility = ViewStates.Visible;
            }

            GetOrientation();

            // The container is emptied first, so a previously added instrument layout is not
            // stacked under the new one.
            _container.RemoveAllViewsInLayout();

            if (_orientation == Orientation.Portrait)
            {
                // Which Portait?
                // if the size is -1 and -1 the Sizes are not availabe yet. Subscribe to OnGlobalLayoutMessage and accept
                // the result off DetectSize from MainView
                if (MainView.PortraitSize.Item1 == -1)
                {
                    // Returns no view; the layout is built later by OnGlobalLayoutSizeMessage,
                    // which adds it to _container.
                    _onGlobalLayoutSizeMessageToken = App.Messenger.Subscribe<OnGlobalLayoutSizeMessage>(OnGlobalLayoutSizeMessage);
                    return null;
                }
                else
                {
                    // In portrait, the 1-to-2 layout (one big pager over a small pager) is built.
                    return SetInstrumentFragmentPortrait1To2();
                }
            }
            else
            {
                // Landscape

                if (MainView.LandscapeSize.Item1 == -1)
                {
                    // Same deferral as in portrait, keyed on the landscape size instead.
                    _onGlobalLayoutSizeMessageToken = App.Messenger.Subscribe<OnGlobalLayoutSizeMessage>(OnGlobalLayoutSizeMessage);
                    return null;
                }
                else
                {
                    return SetInstrumentFragmentLandscape();
                }
            }
        }

        /// <summary>
        /// "Handler" for the delayed fragment display cause Orientation is not available in OnCreateView
        /// Is called by the MainView as soon es the sise is available in "DeceteSize" This can be something near 30ms - 600ms after created. So 
        /// there is a handler in PortraitSize and LandscapeSize that is fired as soon as the Size is detected. And then the lazerMessage "OnGlobalLayoutSizeMessage"
        /// is send from the MainView to this class to redraw the Ui.
        /// </summary>
        /// <param name="obj"></param>
        private void OnGlobalLayoutSizeMessage(OnGlobalLayoutSizeMessage obj)
        {
            // The orientation is read again because it may have changed between subscribing and
            // receiving the message.
            GetOrientation();

            _container.RemoveAllViewsInLayout();

            if (_orientation == Orientation.Portrait)
            {
                // The view is added by hand because OnCreateView has already returned null for
                // this fragment.
                _container.AddView(SetInstrumentFragmentPortrait1To2());
            }
            else
            {
                _container.AddView(SetInstrumentFragmentLandscape());
            }

            // A missing token means there is no subscription left to remove.
            if (_onGlobalLayoutSizeMessageToken == null)
            {
                return;
            }

            // Unsubscribing here makes the handler a one-shot, so later size messages do not
            // rebuild the layout again.
            App.Messenger.Unsubscribe<OnGlobalLayoutSizeMessage>(_onGlobalLayoutSizeMessageToken);
            _onGlobalLayoutSizeMessageToken.Dispose();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            _orientation = newConfig.Orientation;
            // Clears the bindings to the old views first, because each builder creates a fresh
            // binding set for its newly inflated views.
            BindingContext.ClearAllBindings();
            _container.RemoveAllViewsInLayout();

            // Let's wait until the sizes are available... Double OnCreateView Check
            if (_orientation == Orientation.Portrait)
            {
                // When the size is not known yet, the container stays empty until
                // OnGlobalLayoutSizeMessage builds the layout.
                if (MainView.PortraitSize.Item1 != -1)
                {
                    // When the portrait size is already known, the layout is rebuilt at once.
                    _container.AddView(SetInstrumentFragmentPortrait1To2());
                }
                else
                {
                    // Any earlier subscription is disposed before a new one is made, so the
                    // handler cannot fire twice.
                    _onGlobalLayoutSizeMessageToken?.Dispose();
                    _onGlobalLayoutSizeMessageToken = App.Messenger.Subscribe<OnGlobalLayoutSizeMessage>(OnGlobalLayoutSizeMessage);
                }
            }
            else if (_orientation == Orientation.Landscape)
            {
                // Other orientation values fall through both branches and leave the container
                // empty.
                if (MainView.LandscapeSize.Item1 != -1)
                {
                    _container.AddView(SetInstrumentFragmentLandscape());
                }
                else
                {
                    _onGlobalLayoutSizeMessageToken?.Dispose();
                    _onGlobalLayoutSizeMessageToken = App.Messenger.Subscribe<OnGlobalLayoutSizeMessage>(OnGlobalLayoutSizeMessage);
                }
            }

        }
        #endregion


        #region Portrait
        /// <summary>
        /// Single big-pager portrait variant. Example: a size of 1080x1920 gives min(10*90, 19*90)
        /// = 900 for the side and (1080-900)/2 = 90 for the margin.
        /// </summary>
        public View SetInstrumentFragmentPortrait1To0()
        {
            _viewPortrait = this.BindingInflate(Resource.Layout.Fragment_Analog_Instruments_Portait_1, null);

            var width = MainView.PortraitSize.Item1;
            var height = MainView.PortraitSize.Item2;

            // Integer math truncates to whole hundreds before scaling by 90, so 1050 gives 10*90 =
            // 900 and not 945.
            var bigAnalogSidreLenght = Math.Min(width / 100 * 90, height / 100 * 90);

            var topBottomMargin = (width - bigAnalogSidreLenght) / 2;

            width = bigAnalogSidreLenght;

            _viewPagerWithAdapterBigAnalog = _viewPortrait.FindViewById<ViewPagerWithAdapter>(Resource.Id.inner_pager);
            _viewPagerWithAdapterBigAnalog.SetPagingEnabled(true);

            var tabLayoutInnerViewpager = _viewPortrait.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tab_layout_inner_viewpager);

            tabLayoutInnerViewpager.SetupWithViewPager((AndroidX.ViewPager.Widget.ViewPager)_viewPagerWithAdapterBigAnalog, true);
            // The square side is passed as both dimensions, with scale 1, the computed margin and
            // 0 as the final argument.
            _viewPagerWithAdapterBigAnalog.Adapter = new AnalogInstrumentsViewPagerAdapter(Context, (IMvxAndroidBindingContext)BindingContext, width, width, 1, _orientation, topBottomMargin, 0);

            _demoModusHint = _viewPortrait.FindViewById<TextView>(Resource.Id.no_vehicle_hint);

            _demoModusHint.Text = Strings.VehicleContinueWithDemoMode;

            var noSensors = _viewPortrait.FindViewById<TextView>(Resource.Id.no_digital_instruments_hint);
            noSensors.Text = Strings.NoSensorsConnected;

            var set = this.CreateBindingSet<Analog_Instruments_Fragment, LiveViewModel>();

            set.Bind(_viewPagerWithAdapterBigAnalog).For(x => x.ItemsSource).To(vm => vm.BigAnalogInstruments);
            set.Bind(_viewPagerWithAdapterBigAnalog).For(x => x.Count).To(vm => vm.BigAnalogInstruments.Count);

            set.Bind(_demoModusHint).For(x => x.Visibility).To(vm => vm.ShowDemoModeHint).WithConversion(Converters.BoolToVisibilityStatesConverter);
            // The count converter drives the "no sensors" hint from the number of big analog
            // instruments.
            set.Bind(noSensors).For(x => x.Visibility).To(vm => vm.BigAnalogInstruments.Count).WithConversion(Converters.NumberToVisibilityConverter);

            set.Apply();

            // Set after set.Apply so the pager already has its bound items; ViewPager ignores a
            // current item while its adapter has no pages.
            _viewPagerWithAdapterBigAnalog.CurrentItem = Core.Helpers.Settings.LiveInstruments12BigPosition;

            return _viewPortrait;
        }

        /// <summary>
        /// Big pager takes 65% of the width; small pager side is 25% (tablet) or 27% (phone) of the
        /// width.
        /// </summary>
        public View SetInstrumentFragmentPortrait1To2()
        {
            _viewPortrait = this.BindingInflate(Resource.Layout.Fragment_Analog_Instruments_Portait_1_2, null);

            // Integer arithmetic giving 65% of the portrait width. Example: 1080*1000/100*65/1000
            // = 702.
            var width = MainView.PortraitSize.Item1 * 1000 / 100 * 65 / 1000;
            var height = MainView.PortraitSize.Item2;

            // With 702x1920 this gives min(7*90, 19*90) = 630, because 702/100 truncates to 7.
            var bigAnalogSidreLenght = Math.Min(width / 100 * 90, height / 100 * 90);

            // Example: (702 - 630)/2 = 36.
            var topBottomMargin = (width - bigAnalogSidreLenght) / 2;

            width = bigAnalogSidreLenght;

            var smallAnalogSideLenght = 0;
            if (MainView.IsTablet)
            {
                // Example: a width of 1080 gives 10*25 = 250 on a tablet, and 10*27 = 270 on a
                // phone.
                smallAnalogSideLenght = MainView.PortraitSize.Item1 / 100 * 25;
            }
            else
            {
                smallAnalogSideLenght = MainView.PortraitSize.Item1 / 100 * 27;
            }

            // Centers the small dial vertically in half the screen height. Example: (1920/2 -
            // 270)/2 = 345.
            var smallAnalogSideLenghtTopBottomMargin = (MainView.PortraitSize.Item2 / 2 - smallAnalogSideLenght) / 2;

            // Use width and height as side lenght of the Analog and make the rounded thing perfect in sizes.

            _viewPagerWithAdapterBigAnalog = _viewPortrait.FindViewById<ViewPagerWithAdapter>(Resource.Id.inner_pager);
            _viewPagerWithAdapterBigAnalog.SetPagingEnabled(true);

            var tabLayoutInnerViewpager = _viewPortrait.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tab_layout_inner_viewpager);

            tabLayoutInnerViewpager.SetupWithViewPager((AndroidX.ViewPager.Widget.ViewPager)_viewPagerWithAdapterBigAnalog, true);

            // The big dial is square, using the truncated side for both dimensions, at scale 1f.
            _viewPagerWithAdapterBigAnalog.Adapter = new AnalogInstrumentsViewPagerAdapter(Context, (IMvxAndroidBindingContext)BindingContext, width, width, 1f, _orientation, topBottomMargin, 0);

            _demoModusHint = _viewPortrait.FindViewById<TextView>(Resource.Id.no_vehicle_hint);

            _demoModusHint.Text = Strings.VehicleContinueWithDemoMode;

            var noSensors = _viewPortrait.FindViewById<TextView>(Resource.Id.no_digital_instruments_hint);

            noSensors.Text = Strings.NoSensorsConnected;

            _viewPagerWithAdapterSmallAnalog = _viewPortrait.FindViewById<ViewPagerWithAdapter>(Resource.Id.inner_pager_second);
            _viewPagerWithAdapterSmallAnalog.SetPagingEnabled(true);

            var tabLayoutTabLayouInnerViewpagerSecond = _viewPortrait.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tab_layout_inner_viewpager_second);

            tabLayoutTabLayouInnerViewpagerSecond.SetupWithViewPager((AndroidX.ViewPager.Widget.ViewPager)_viewPagerWithAdapterSmallAnalog, true);

            // The small pager gets its own side length, the big side as the second dimension,
            // scale 0.5f and its vertical margin.
            _viewPagerWithAdapterSmallAnalog.Adapter = new AnalogInstrumentsViewPagerAdapter(Context, (IMvxAndroidBindingContext)BindingContext, smallAnalogSideLenght, width, 0.5f, _orientation, smallAnalogSideLenghtTopBottomMargin, 0);

            var set = this.CreateBindingSet<Analog_Instruments_Fragment, LiveViewModel>();

            set.Bind(_viewPagerWithAdapterBigAnalog).For(x => x.ItemsSource).To(vm => vm.BigAnalogInstruments);
            set.Bind(_viewPagerWithAdapterSmallAnalog).For(x => x.ItemsSource).To(vm => vm.SmallAnalogInstruments);

            set.Bind(_viewPagerWithAdapterBigAnalog).For(x => x.Count).To(vm => vm.BigAnalogInstruments.Count);
            set.Bind(_viewPagerWithAdapterSmallAnalog).For(x => x.Count).To(vm => vm.SmallAnalogInstruments.Count);

            set.Bind(_demoModusHint).For(x => x.Visibility).To(vm => vm.ShowDemoModeHint).WithConversion(Converters.BoolToVisibilityStatesConverter);
            // The "no sensors" hint follows only the big instrument count, even in this two-pager
            // layout.
            set.Bind(noSensors).For(x => x.Visibility).To(vm => vm.BigAnalogInstruments.Count).WithConversion(Converters.NumberToVisibilityConverter);

            set.Apply();

            _viewPagerWithAdapterBigAnalog.CurrentItem = Core.Helpers.Settings.LiveInstruments12BigPosition;
            // Both pages are restored after Apply, for the same reason as in the single-pager
            // variant.
            _viewPagerWithAdapterSmallAnalog.CurrentItem = Core.Helpers.Settings.LiveInstruments12SmallPosition;

            return _viewPortrait;
        }
        #endregion

        #region Save Position
        /// <summary>
        /// Reapplies the saved page indexes when the fragment returns to the foreground, choosing
        /// the pagers by the current orientation.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            GetOrientation();

            if (_orientation == Orientation.Portrait)
            {

                if (View != null)
                {
                    // In portrait the big pager is expected to exist whenever View is set; the
                    // small pager is checked because layouts without it exist.
                    _viewPagerWithAdapterBigAnalog.CurrentItem = Core.Helpers.Settings.LiveInstruments12BigPosition;

                    if (_viewPagerWithAdapterSmallAnalog != null)
                    {
                        _viewPagerWithAdapterSmallAnalog.CurrentItem = Core.Helpers.Settings.LiveInstruments12SmallPosition;
                    }
                }
                // Returns early so the landscape pager is not touched in portrait.
                return;
            }

            // Both checks are needed because OnCreateView can return null while it waits for the
            // size message.
            if (View != null && _viewPageranalogLandscape != null)
            {
                _viewPageranalogLandscape.CurrentItem = Core.Helpers.Settings.LiveInstrumentsLandscapePosition;
            }
        }

        #endregion

        /// <summary>
        /// Converts dp to pixels with a +0.5 offset for rounding on truncation. Example: at density
        /// 2.0, 10 dp gives 20.5.
        /// </summary>
        float GetDp(float input)
        {
            return input * _scale + 0.5f;
        }

        #region Landscape
        /// <summary>
        /// Sizes one square dial from the landscape height minus the bottom navigation bar.
        /// Example: 1920x1080 with a 150 px bar gives height (930/100)*38 = 342 and side min(342,
        /// 900) = 342.
        /// </summary>
        private View SetInstrumentFragmentLandscape()
        {
            // The Tabs have some height.
            int TablayoutBottom = (Activity as MainView)?._bottomNavigationBar.Height ?? 0;

            var height = (MainView.LandscapeSize.Item2 - TablayoutBottom) / 100 * 38;

            var analogSideLenght = Math.Min(height, MainView.LandscapeSize.Item2 / 100 * 90);
            // Example: (1920 - 342)/2 = 789 horizontal margin.
            var analogSideLenghtLeftRightMargin = (MainView.LandscapeSize.Item1 - analogSideLenght) / 2;

            // Centers the dial in the upper half of the height. Example: (540 - 342)/2 = 99.
            var analogSideLenghtTopBottomMargin = (MainView.LandscapeSize.Item2/2 - analogSideLenght) / 2;

            _viewLandscape = this.BindingInflate(Resource.Layout.Fragment_Analog_Instruments_Landscape, null);

            _recycleDigital = _viewLandscape.FindViewById<MvxRecyclerView>(Resource.Id.recycler);

            var noSensors = _viewLandscape.FindViewById<TextView>(Resource.Id.no_digital_instruments_hint);
            noSensors.Text = Strings.NoSensorsConnected;

            _viewPageranalogLandscape = _viewLandscape.FindViewById<ViewPagerWithAdapter>(Resource.Id.inner_pager_analog_landscape);
            _viewPageranalogLandscape.SetPagingEnabled(true);
            // Horizontal paging is kept for the landscape pager.
            _viewPageranalogLandscape.SetScrollVertical(false);

            var tabLayoutInnerViewpager = _viewLandscape.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tab_layout_inner_viewpager_analog_landscape);

            tabLayoutInnerViewpager.SetupWithViewPager((AndroidX.ViewPager.Widget.ViewPager)_viewPageranalogLandscape, true);

            // Here the full landscape width is passed as the second dimension, along with both
            // margins.
            _viewPageranalogLandscape.Adapter = new AnalogInstrumentsViewPagerAdapter(Context, (IMvxAndroidBindingContext)BindingContext, analogSideLenght, MainView.LandscapeSize.Item1, 1f, _orientation, analogSideLenghtLeftRightMargin, analogSideLenghtTopBottomMargin);

            _demoModusHint = _viewLandscape.FindViewById<TextView>(Resource.Id.no_vehicle_hint);

            _demoModusHint.Text = Strings.VehicleContinueWithDemoMode;

            var set = this.CreateBindingSet<Analog_Instruments_Fragment, LiveViewModel>();

            set.Bind(_viewPageranalogLandscape).For(x => x.ItemsSource).To(vm => vm.BigAnalogInstruments);
            set.Bind(_viewPageranalogLandscape).For(x => x.Count).To(vm => vm.BigAnalogInstruments.Count);
            set.Bind(_demoModusHint).For(x => x.Visibility).To(vm => vm.ShowDemoModeHint).WithConversion(Converters.BoolToVisibilityStatesConverter);

            set.Bind(noSensors).For(x => x.Visibility).To(vm => vm.BigAnalogInstruments.Count).WithConversion(Converters.NumberToVisibilityConverter);

            set.Apply();

            // The digital list adapter shares the fragment's binding context, so its item views
            // bind against the same view model.
            var adapter = new Digital_Instruments_Adapter((IMvxAndroidBindingContext)BindingContext);

            _recycleDigital.Adapter = adapter;

            // A second binding set is used for the recycler adapter; it is applied separately
            // after the pager bindings.
            var setTemp = this.CreateBindingSet<Analog_Instruments_Fragment, LiveViewModel>();

            setTemp.Bind(adapter).For(x => x.ItemsSource).To(vm => vm.DigitalInstruments);

            setTemp.Apply();

            // The landscape page is restored from DigitalLandscapePosition after both binding sets
            // are applied.
            _viewPageranalogLandscape.CurrentItem = Core.Helpers.Settings.DigitalLandscapePosition;

            return _viewLandscape;
        }
        #endregion

        #region SavingIndexPositions
        /// <summary>
        /// Fire-and-forget: OnDestroyView does not wait, so the read of CurrentItem and the
        /// settings write happen later on a thread-pool thread.
        /// </summary>
        private async void SaveBigInstrumentPosition()
        {
            if (_viewPagerWithAdapterBigAnalog != null)
            {
                await Task.Run(() =>
                {
                    var resultCount = _viewPagerWithAdapterBigAnalog.CurrentItem;

                    Core.Helpers.Settings.LiveInstruments12BigPosition = resultCount;

                    return resultCount;
                });
            }
        }

        /// <summary>
        /// Stores the small pager's page in LiveInstruments12SmallPosition, which the portrait
        /// builder and OnResume read back.
        /// </summary>
        private async void SaveSmallInstrumentPosition()
        {
            if (_viewPagerWithAdapterBigAnalog != null)
            {
                await Task.Run(() =>
                {
                    var resultCount = _viewPagerWithAdapterSmallAnalog.CurrentItem;

                    Core.Helpers.Settings.LiveInstruments12SmallPosition = resultCount;

                    return resultCount;
                });
            }
        }

        /// <summary>
        /// Stores the landscape pager's page in LiveInstrumentsLandscapePosition, the value
        /// OnResume restores in landscape.
        /// </summary>
        private async void SaveLandscapeInstrumentPosition()
        {
            if (_viewPageranalogLandscape != null)
            {
                await Task.Run(() =>
                {
                    var resultCount = _viewPageranalogLandscape.CurrentItem;

                    Core.Helpers.Settings.LiveInstrumentsLandscapePosition = resultCount;

                    return resultCount;
                });
            }
        }
        #endregion

        /// <summary>
        /// Releases the demo hint and saves the position of every pager created so far; the saves
        /// start after base.OnDestroyView has run.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Disposes the managed TextView wrapper and drops the reference so a later build looks
            // it up again.
            _demoModusHint?.Dispose();
            _demoModusHint = null;

            // Pagers from an earlier orientation are still set, so their last pages are saved as
            // well.
            if (_viewPagerWithAdapterBigAnalog != null)
            {
                SaveBigInstrumentPosition();
            }

            if (_viewPagerWithAdapterSmallAnalog != null)
            {
                SaveSmallInstrumentPosition();
            }

            if (_viewPageranalogLandscape != null)
            {
                SaveLandscapeInstrumentPosition();
            }


            // Only the field is cleared here; no Unsubscribe call is made at this point.
            _onGlobalLayoutSizeMessageToken = null;
        }
    }
}
