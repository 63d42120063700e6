/*
 * Builds the sound selection screen for warnings. OnCreateView clears the host container, inflates
 * a bound layout, sets both heading texts and attaches a WarningSoundsAdapter to the recycler
 * list. The list's items come from the view model's Sounds, and a tap on an item runs
 * SoundSelectedCommand, both through one binding set applied at the end. OnDestroyView releases
 * the root layout view.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Adapter;
using selmelia.Droid.Infrastructure;

namespace selmelia.Droid.Fragments.Settings
{
    /// <summary>
    /// Shown in the main screen's bottom sheet, replacing the warning settings screen.
    /// </summary>
    [FragmentPresentation]
    public class SettingsWarningSoundSelectionFragment : BaseFragment<SoundSelectionViewModel>
    {
        private ViewGroup _container;
        private View _main;

        private TextView _heading;
        private TextView _subHeading;
        private MvxRecyclerView _sounds;

        public SettingsWarningSoundSelectionFragment()
        {

        }

        public SettingsWarningSoundSelectionFragment(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _container = container;
            // Empties the container without a layout request, so only this screen's view is shown
            // in it.
            _container.RemoveAllViewsInLayout();


            base.OnCreateView(inflater, container, savedInstanceState);

            // Null root: the returned view is attached by the framework, not here.
            _main = this.BindingInflate(Resource.Layout.fragment_warning_sound_selection, null);

            _heading = _main.FindViewById<TextView>(Resource.Id.setting_heading);
            _heading.Text = string.Format(Strings.SettingsWarningSoundTitle);

            _subHeading = _main.FindViewById<TextView>(Resource.Id.sub_heading);
            _subHeading.Text = Strings.SettingsWarningSoundSubHeading;

            _sounds = _main.FindViewById<MvxRecyclerView>(Resource.Id.sounds);

            // The adapter is given the fragment's binding context, cast to the Android form its
            // constructor takes.
            WarningSoundsAdapter adapter = new WarningSoundsAdapter((IMvxAndroidBindingContext)BindingContext);


            _sounds.Adapter = adapter;

            var set = this.CreateBindingSet<SettingsWarningSoundSelectionFragment, SoundSelectionViewModel>();

            // ItemsSource and ItemClick are bound on the adapter instance attached above, not on
            // the list view.
            set.Bind(adapter).For(b => b.ItemsSource).To(vm => vm.Sounds);
            set.Bind(adapter).For(b => b.ItemClick).To(vm => vm.SoundSelectedCommand);

            set.Apply();

            return _main;

        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Only the root view is disposed; the heading, sub-heading and list fields keep their
            // wrappers until the next OnCreateView replaces them.
            _main.Dispose();
            _main = null;
        }
    }
}
