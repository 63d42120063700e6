/*
 * Builds the box settings screen: it inflates a bound layout, fills the fixed labels from the
 * localized Strings resources, and binds the value views and buttons to BoxViewModel. The first
 * constructor is parameterless, and the second passes a Java handle and ownership mode to the base
 * class. Everything happens in OnCreateView, and only the bindings applied at its end keep the
 * view and model in sync later.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Settings
{
    [FragmentPresentation]
    public class SettingsBoxFragment : BaseFragment<BoxViewModel>
    {
        public SettingsBoxFragment() { }

        public SettingsBoxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Clears whatever the container still holds before the new view is returned, and
            // assumes the container passed in is not null.
            container.RemoveAllViewsInLayout();

            base.OnCreateView(inflater, container, savedInstanceState);
            // The view is inflated with a null parent, so it is not attached here; the returned
            // view is what the fragment shows.
            var view = this.BindingInflate(Resource.Layout.fragment_box_settings, null);

            view.FindViewById<TextView>(Resource.Id.heading).Text = Strings.SettingsBoxHeading;
            
            view.FindViewById<TextView>(Resource.Id.subHeading).Text = Strings.SettingsBoxSubHeading;
            
            // TextViewHeadingBoxSerialNumber
            view.FindViewById<TextView>(Resource.Id.tvBoxSerialNumberHeading).Text = Strings.SettingsBoxSerialNumberDescription;
            var serialNumber = view.FindViewById<TextView>(Resource.Id.tvBoxSerialNumberValue);

            // TextViewHeadingBoxName
            view.FindViewById<TextView>(Resource.Id.tvBoxNameHeading).Text = Strings.SettingsBoxNameDescription;
            var name = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatEditText>(Resource.Id.etBoxName);
            // Puts the cursor at the end of the text the field has right after inflation, because
            // the binding to Name only takes effect later at Apply.
            name.SetSelection(name.Text.Length);

            // TextViewHeadingLastBoxAccess
            view.FindViewById<TextView>(Resource.Id.tvBoxLastAccessHeading).Text = Strings.SettingsBoxLasstAccessDescription;
            var lasstAccess = view.FindViewById<TextView>(Resource.Id.tvBoxLastAccessValue);

            // TextViewHeadingBluetoothState
            view.FindViewById<TextView>(Resource.Id.tvBoxBluetoothState).Text = Strings.SettingsBoxBluetoothStateName;
            var bluetoothStateText = view.FindViewById<TextView>(Resource.Id.tvBoxBluetoothStateText);

            // ButtonBoxShutdown
            var btnShutdownBox = view.FindViewById<Button>(Resource.Id.btnBoxShutdown);
            btnShutdownBox.Text = Strings.SettingsBoxShutdownButton;

            // ButtonBoxSave
            var btnSaveBoxSettings = view.FindViewById<Button>(Resource.Id.btnBoxSave);
            btnSaveBoxSettings.Text = Strings.Save;

            // The binding set is typed against BoxViewModel, so each To expression below names a
            // property or command of that model.
            var boxBindingSet = this.CreateBindingSet<SettingsBoxFragment, BoxViewModel>();

            boxBindingSet.Bind(serialNumber).For(x => x.Text).To(x => x.SerialNumber);

            boxBindingSet.Bind(name).For(x => x.Text).To(x => x.Name);

            boxBindingSet.Bind(lasstAccess).For(x => x.Text).To(x => x.LastAccess);

            boxBindingSet.Bind(bluetoothStateText).For(v => v.Text).To(vm => vm.BluetoothStateText);
            boxBindingSet.Bind(btnShutdownBox).To(vm => vm.ShutdownBoxCommand);
            // The shutdown button is clickable only while IsConnected is true, and its click goes
            // to ShutdownBoxCommand.
            boxBindingSet.Bind(btnShutdownBox).For(v => v.Enabled).To(vm => vm.IsConnected);

            boxBindingSet.Bind(btnSaveBoxSettings).To(x => x.SaveCommand);

            // Apply activates every binding declared above; without it no model value or command
            // reaches the views.
            boxBindingSet.Apply();


            return view;
        }
    }
}
