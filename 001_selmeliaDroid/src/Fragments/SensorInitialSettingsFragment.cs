/*
 * Shows the initial sensor-settings screen, binding a recycler view of sensor items and a Next
 * button to view-model commands. Next also reveals a waiting indicator taken from the top
 * activity, which OnDestroyView hides and releases along with the cached views. The scroll
 * position is saved to the bundle and restored on recreation. The presentation is an initial
 * dialog under the login activity and the main-view-model dialog otherwise.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;

using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Activities;
using selmelia.Droid.Adapter;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;

using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace selmelia.Droid.Fragments
{
    public class SensorInitialSettingsFragment : BaseFragment<SensorInitialSettingsViewModel>, IMvxOverridePresentationAttribute
    {
        #region Private Properties

        ViewGroup _container;
        View _view;
        TextView _header;
        TextView _subHeader;
        ScrollView _scrollView;
        MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView _sensorTeaserInit;
        AppCompatButton _sensorInitialNextButton;
        Waiting _waitingModel;

        #endregion

        #region Construct

        public SensorInitialSettingsFragment() : base()
        {
        }

        public SensorInitialSettingsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Override

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _container = container;
            // Clears the container's existing children without requesting a layout, so earlier
            // content does not remain under this screen; a null container throws here.
            _container.RemoveAllViewsInLayout();

            // Inflated with a null root, so the view is not attached to the container here; the
            // framework attaches the returned view.
            _view = this.BindingInflate(Resource.Layout.settings_sensor_initial, null);

            _scrollView = _view.FindViewById<ScrollView>(Resource.Id.ScrollView_SensorInitialSettings);

            _header = _view.FindViewById<TextView>(Resource.Id.textView_SensorInitialSettings_Header);
            _header.Text = Strings.SettingsSensorsText;

            _subHeader = _view.FindViewById<TextView>(Resource.Id.textView_SensorInitialSettings_SubHeader);
            _subHeader.Text = Strings.SensorInfoViewTitle;

            _sensorInitialNextButton = _view.FindViewById<AppCompatButton>(Resource.Id.Button_Settings_SensorInitial);
            _sensorInitialNextButton.Text = Strings.Next;
            _sensorInitialNextButton.Click += SensorInitialNextButtonOnClick;

            _sensorTeaserInit = _view.FindViewById<MvxRecyclerView>(Resource.Id.recyeclrView_SensorInitial);
            var adapter = new SensorSettings_Adapter((IMvxAndroidBindingContext)BindingContext);
            _sensorTeaserInit.Adapter = adapter;

            // Fetched once per view creation; the Click handler and OnDestroyView both use this
            // same instance.
            _waitingModel = TopActivity.Waiting();

            // Bindings take effect only when Apply runs: Items fills the list, item taps run
            // NavigateToDetailCommand and the button runs CloseInitialSettingsViewCommand.
            var set = this.CreateBindingSet<SensorInitialSettingsFragment, SensorInitialSettingsViewModel>();
            set.Bind(adapter).For(x => x.ItemsSource).To(x => x.Items);
            set.Bind(adapter).For(x => x.ItemClick).To(x => x.NavigateToDetailCommand);
            set.Bind(_sensorInitialNextButton).To(vm => vm.CloseInitialSettingsViewCommand);
            set.Apply();

            // Null on first creation. Index 0 is ScrollX and index 1 is ScrollY, as written in
            // OnSaveInstanceState; for example {0, 480} scrolls back to 480 pixels down.
            var scrollPosition = savedInstanceState?.GetIntArray("scrollSensorInitialSettings");

            if (scrollPosition != null)
            {
                _scrollView.ScrollTo(scrollPosition[0], scrollPosition[1]);
            }

            return _view;
        }

        private void SensorInitialNextButtonOnClick(object sender, EventArgs e)
        {
            // Shows the waiting indicator alongside the bound close command.
            _waitingModel.Hidden = false;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Skips saving when no view exists, as before OnCreateView or after OnDestroyView has
            // nulled the field.
            if (_scrollView != null)
            {
                outState.PutIntArray("scrollSensorInitialSettings", new[] { _scrollView.ScrollX, _scrollView.ScrollY });
            }
        }

        public override void OnDestroyView()
        {
            // The indicator is hidden and disposed before base teardown. Each cached view is then
            // disposed and nulled so the fragment holds no Java peer after its view is gone.
            _waitingModel.Hidden = true;
            _waitingModel.DisposeIfDisposable();
            _waitingModel = null;
            base.OnDestroyView();
            _view.Dispose();
            _view = null;
            _header.Dispose();
            _header = null;
            _subHeader.Dispose();
            _subHeader = null;
            _scrollView.Dispose();
            _scrollView = null;
            _sensorTeaserInit.Dispose();
            _sensorTeaserInit = null;
            _sensorInitialNextButton.Dispose();
            _sensorInitialNextButton = null;
        }

        public MvvmCross.Presenters.Attributes.MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
        {
            // Compares the exact runtime type, so a subclass of LoginContentActivity gets the main
            // presentation.
            if (TopActivity.GetType() == typeof(LoginContentActivity))
            {
                return new DialogPresentationInitial();
            }
            return new DialogPresentationMainViewModel();
        }

        #endregion
    }
}
