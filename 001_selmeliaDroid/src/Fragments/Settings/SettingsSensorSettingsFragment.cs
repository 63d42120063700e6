/*
 * Shows the sensor settings screen: a recycler list of sensor teasers bound to
 * SensorSettingsViewModel.Items, with item clicks routed to NavigateToDetailCommand. OnCreateView
 * stores the container and then delegates to SetSettingsSensorSettingsFragment, which inflates the
 * layout, wires the adapter and bindings, and restores the scroll position. OnSaveInstanceState
 * writes that position under the same bundle key the restore step reads. OnDestroyView disposes
 * the cached view wrappers and clears their fields.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Droid.Adapter;
using selmelia.Droid.Infrastructure;
using Java.Lang;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Exception = System.Exception;
using Object = System.Object;
using selmelia.Core.ViewModels.Settings;
using selmelia.Core.Resources;

namespace selmelia.Droid.Fragments.Settings
{
    [FragmentPresentation]
    public class SettingsSensorSettingsFragment : BaseFragment<SensorSettingsViewModel>
    {
        public SettingsSensorSettingsFragment() { }

        public SettingsSensorSettingsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }
        /// <summary>
        /// Set in OnCreateView and read by SetSettingsSensorSettingsFragment, so that method needs
        /// OnCreateView to have run first.
        /// </summary>
        private ViewGroup container;
        private View view;
        private TextView heading;
        private TextView subHeading;
        private ScrollView _scrollViewSensorSettings;
        private MvxRecyclerView sensorTeaser;
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Keeps this fragment instance across configuration changes instead of creating a new
            // one.
            RetainInstance = true;
            this.container = container;
            base.OnCreateView(inflater, container, savedInstanceState);
            this.container.RemoveAllViewsInLayout();
            return SetSettingsSensorSettingsFragment(savedInstanceState);
        }

        public View SetSettingsSensorSettingsFragment(Bundle savedInstanceState)
        {
            container.RemoveAllViewsInLayout();

            view = this.BindingInflate(Resource.Layout.fragment_sensor_settings, null);

            //    sensorTeaser
            sensorTeaser = view.FindViewById<MvxRecyclerView>(Resource.Id.sensorTeasers);

            heading = view.FindViewById<TextView>(Resource.Id.heading);
            heading.Text = Strings.SettingsSensorsText;

            subHeading = view.FindViewById<TextView>(Resource.Id.subHeading);
            subHeading.Text = Strings.SensorInfoViewTitle;

            _scrollViewSensorSettings = view.FindViewById<ScrollView>(Resource.Id.scrollViewSensorSettings);

            // The adapter shares the fragment's binding context, so item views bind within the
            // same context as the fragment.
            var adapt = new SensorSettings_Adapter((IMvxAndroidBindingContext) BindingContext);
            sensorTeaser.Adapter = adapt;

            var commonBindingSet = this.CreateBindingSet<SettingsSensorSettingsFragment, SensorSettingsViewModel>();
            // Items feeds the list rows, and each row click runs NavigateToDetailCommand with the
            // clicked item.
            commonBindingSet.Bind(adapt).For(x => x.ItemsSource).To(x => x.Items);
            commonBindingSet.Bind(adapt).For(x => x.ItemClick).To(x => x.NavigateToDetailCommand);

            commonBindingSet.Apply();
            //Scroll Position
            var scrollValues = savedInstanceState?.GetIntArray("scrollSettingsSensorPosition");
            if (scrollValues != null)
                _scrollViewSensorSettings.ScrollTo(scrollValues[0], scrollValues[1]);
            return view;
        }
        
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Nothing is saved if the view was never created or was already destroyed, and the
            // restore step then skips scrolling.
            if (_scrollViewSensorSettings != null)
                outState.PutIntArray("scrollSettingsSensorPosition",
                    new[] {_scrollViewSensorSettings.ScrollX, _scrollViewSensorSettings.ScrollY});
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Disposes the managed wrappers around the Java views and nulls the fields, so a later
            // OnCreateView fills them again from the new inflation.
            view?.Dispose();
            view = null;

            heading?.Dispose();
            heading = null;

            subHeading?.Dispose();
            subHeading = null;


            _scrollViewSensorSettings?.Dispose();
            _scrollViewSensorSettings = null;

            sensorTeaser?.Dispose();
            sensorTeaser = null;
        }
    }
}
