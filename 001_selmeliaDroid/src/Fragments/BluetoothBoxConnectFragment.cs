/*
 * Builds the screen for choosing a Bluetooth box: it inflates a layout, fills its labels from
 * localized strings, attaches a recycler adapter for the found boxes and binds the views to the
 * view model. One BoxesListIsEmpty flag decides whether the "no box" hint or the list is shown. A
 * waiting indicator is taken from TopActivity when the view is created, shown when the continue
 * label is tapped, and hidden and released in OnDestroyView.
 */
using System;
using System.Globalization;
using Android.OS;
using Android.Views;
using Android.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Droid.Adapter;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments
{
    [LoginContentPresentation]
    public class BluetoothBoxConnectFragment : BaseFragment<BluetoothBoxConnectViewModel>
    {
        /// <summary>
        /// Set in OnCreateView and cleared in OnDestroyView, so it is null outside the lifetime of
        /// the view.
        /// </summary>
        private Waiting _waitingModel;

        public BluetoothBoxConnectFragment()
        {
        }

        /// <summary>
        /// Passes the JNI reference and ownership mode straight to the base class without further
        /// setup.
        /// </summary>
        public BluetoothBoxConnectFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Clears the container's current children without a layout request before the new view
            // is built.
            container.RemoveAllViewsInLayout();
            // A null parent means the inflated view is not attached here; it is returned to the
            // framework at the end of the method.
            var view = this.BindingInflate(Resource.Layout.bluetooth_box_connect_fragment, null);

            var continueLabel = view.FindViewById<TextView>(Resource.Id.ContinueDemoLabel);
            continueLabel.Text = Strings.VehicleContinueWithDemoMode;

            var scanBtn = view.FindViewById<TextView>(Resource.Id.BluetoothBoxScanBtn);
            scanBtn.Text = Strings.BluetoothBoxConnectSearch;

            var titleLabel = view.FindViewById<TextView>(Resource.Id.BluetoothBoxOverviewTitle);
            titleLabel.Text = Strings.BluetoothBoxConnectTitle;

            var noBoxAvailableContainer = view.FindViewById<View>(Resource.Id.BoxNotAvailableContainer);

            var noBoxAvailableLabel = view.FindViewById<TextView>(Resource.Id.BoxNotAvailableText);
            noBoxAvailableLabel.Text = Strings.BluetoothBoxConnectionNoBox;

            var boxListContainer = view.FindViewById<View>(Resource.Id.BoxListAvailableContainer);

            var availableBoxList = view.FindViewById<MvxRecyclerView>(Resource.Id.BluetoothBoxList);
            // The adapter gets the fragment's binding context, so its items bind through the same
            // context as this view.
            var availableBoxListAdapter = new BluetoothBoxConnectAdapter((IMvxAndroidBindingContext)BindingContext);
            availableBoxList.Adapter = availableBoxListAdapter;

            var connectHeaderLabel = view.FindViewById<TextView>(Resource.Id.BoxConnectHeaderLabel);
            connectHeaderLabel.Text = Strings.BluetoothBoxConnectHint1;

            var connectTutorialLabel = view.FindViewById<TextView>(Resource.Id.BoxConnectTutorialLabel);
            connectTutorialLabel.Text = Strings.BluetoothBoxConnectHint2;

            // This label also has CancelCommand bound to its click below, so a tap both shows the
            // waiting indicator and runs that command.
            continueLabel.Click += BoxConnectButtonLeftOnClick;

            // Has to be assigned before the binding set binds it to WaitingModel.
            _waitingModel = TopActivity.Waiting();

            var set = this.CreateBindingSet<BluetoothBoxConnectFragment, BluetoothBoxConnectViewModel>();

            set.Bind(availableBoxListAdapter).For(x => x.ItemsSource).To(x => x.Boxes);

            set.Bind(availableBoxListAdapter).For(x => x.ItemClick).To(x => x.BoxSelectedCommand);

            set.Bind(_waitingModel).To(vm => vm.WaitingModel);

            // All three visibility bindings share one flag; the box list uses the inverted
            // converter, so the hint and the list swap when the list fills or empties.
            set.Bind(noBoxAvailableContainer).For(v => v.Visibility)
                .To(vm => vm.BoxesListIsEmpty).WithConversion(Converters.BoolToVisibilityStatesConverter);

            set.Bind(noBoxAvailableLabel).For(v => v.Visibility)
                .To(vm => vm.BoxesListIsEmpty).WithConversion(Converters.BoolToVisibilityStatesConverter);

            set.Bind(boxListContainer).For(v => v.Visibility)
                .To(vm => vm.BoxesListIsEmpty).WithConversion(new InvertedBoolToVisibilityConverter());

            // The scan button's alpha follows IsNotScanning through the alpha converter, so its
            // look changes while a scan is running.
            set.Bind(scanBtn).For(x => x.Alpha).To(x => x.IsNotScanning).WithConversion(Converters.BoolToAlpahValueConverter);
            set.Bind(scanBtn).For(BindingNames.Click).To(vm => vm.ScanCommand);
            
            set.Bind(continueLabel).For(BindingNames.Click).To(vm => vm.CancelCommand);
            
            set.Bind(availableBoxListAdapter).For(x => x.ItemClick).To(x => x.BoxSelectedCommand);

            // None of the bindings declared above take effect until Apply is called.
            set.Apply();

            return view;
        }

        private void BoxConnectButtonLeftOnClick(object sender, EventArgs e)
        {
            _waitingModel.Hidden = false;
        }

        /// <summary>
        /// Maps true to Gone and false to Visible. For example, BoxesListIsEmpty = true hides the
        /// box list while the shared converter shows the hint.
        /// </summary>
        private class InvertedBoolToVisibilityConverter : MvxValueConverter<bool, ViewStates>
        {
            protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
            {
                return value ? ViewStates.Gone : ViewStates.Visible;
            }
        }
        
        /// <summary>
        /// Hides the indicator before disposing it, then nulls the field so the next OnCreateView
        /// starts with a fresh one; the base class runs last.
        /// </summary>
        public override void OnDestroyView()
        {
            _waitingModel.Hidden = true;
            _waitingModel.DisposeIfDisposable();
            _waitingModel = null;
            base.OnDestroyView();
        }
    }
}
