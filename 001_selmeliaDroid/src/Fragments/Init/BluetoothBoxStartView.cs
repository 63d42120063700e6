/*
 * Fragment for the bluetooth box start screen in the login content area. It inflates its layout
 * with binding support and fills the title, start label and two hints from localized strings. It
 * binds the back button to the view model's StartCommand and the start button to
 * RestoreAccountCommand; the bindings take effect only once Apply runs.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using selmelia.Core.ViewModels;
using selmelia.Core.Resources;
using selmelia.Droid.Infrastructure;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Init
{
    [LoginContentPresentation]
    public class BluetoothBoxStartView : BaseFragment<BluetoothBoxStartViewModel>
    {
        public BluetoothBoxStartView()
        {
        }

        /// <summary>
        /// The Android runtime uses this constructor when it wraps an existing Java instance.
        /// </summary>
        public BluetoothBoxStartView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Clears any views already in the container so this screen's layout is not stacked on
            // a previous one.
            container.RemoveAllViewsInLayout();
            
            // Inflated with no parent; the fragment system attaches the returned view to the
            // container.
            var view = this.BindingInflate(Resource.Layout.fragment_bluetoothboxstart, null);

            var backBtn = view.FindViewById<ImageButton>(Resource.Id.BackBtn);
            view.FindViewById<TextView>(Resource.Id.BluetoothBoxStartTitle).Text = Strings.BluetoothBoxStartTitle;
            var startbutton = view.FindViewById<ImageButton>(Resource.Id.StartButtonBluetooth);
            view.FindViewById<TextView>(Resource.Id.StartTxt).Text = Strings.InitSearchButtonText;
            view.FindViewById<TextView>(Resource.Id.BluetoothBoxStartHint1).Text = Strings.BluetoothBoxStartHint1;
            view.FindViewById<TextView>(Resource.Id.BluetoothBoxStartHint2).Text = Strings.BluetoothBoxStartHint2;

            var set = this.CreateBindingSet<BluetoothBoxStartView, BluetoothBoxStartViewModel>();
            // Back goes through the view model's StartCommand.
            set.Bind(backBtn).To(vm => vm.StartCommand);
            set.Bind(startbutton).To(vm => vm.RestoreAccountCommand);

            set.Apply();

            return view;
        }
    }
}
