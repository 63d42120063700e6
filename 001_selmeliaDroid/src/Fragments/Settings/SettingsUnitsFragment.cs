/*
 * Shows the units settings screen. OnCreateView clears the container, inflates the layout with the
 * binding inflater, sets four labels from the shared string resources and binds the checked state
 * of two switches to CheckedSi and CheckedOther on the UnitSettingsViewModel. OnDestroyView
 * disposes and nulls the same views, so they exist only between those two calls.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.AppCompat.Widget;

namespace selmelia.Droid.Fragments.Settings
{
    /// <summary>
    /// The fragment sets no listener on the switches; their state reaches the view model only
    /// through the bindings.
    /// </summary>
    [FragmentPresentation]
    public class SettingsUnitsFragment : BaseFragment<UnitSettingsViewModel>
    {
        /// <summary>
        /// The fragment's container.
        /// </summary>
        ViewGroup _container;

        /// <summary>
        /// The fragment's main view.
        /// </summary>
        View _main;

        /// <summary>
        /// Heading text.
        /// </summary>
        TextView _heading;
        /// <summary>
        /// Sub heading, set once from a string resource.
        /// </summary>
        TextView _subHeading;

        // si unit
        TextView _siUnit;
        /// <summary>
        /// Label shown next to the second unit switch.
        /// </summary>
        TextView _otherUnit;

        /// <summary>
        /// Units switches.
        /// </summary>
        private SwitchCompat _switchSiUnit;
        /// <summary>
        /// Bound to CheckedOther, while its partner is bound to CheckedSi.
        /// </summary>
        private SwitchCompat _switchOtherUnit;

        /// <summary>
        /// Public parameterless constructor, which Android needs to recreate the fragment on its
        /// own.
        /// </summary>
        public SettingsUnitsFragment()
        {
        }

        /// <summary>
        /// Constructor Xamarin.Android uses to wrap an existing Java instance from its JNI handle.
        /// </summary>
        public SettingsUnitsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates the fragment's views.
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Bundle of saved instance data.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Base call first, then the container is emptied; the container must not be null here.
            base.OnCreateView(inflater, container, savedInstanceState);

            this._container = container;
            this._container.RemoveAllViewsInLayout();

            // Inflating with a null root leaves the view unattached; the framework adds the
            // returned view to the container.
            this._main = this.BindingInflate(Resource.Layout.SettingsUnitsLayout, null);

            this._heading = _main.FindViewById<TextView>(Resource.Id.setting_units_heading);
            this._heading.Text = Core.Resources.Strings.SettingsUnitsText;
            this._subHeading = _main.FindViewById<TextView>(Resource.Id.settings_units_sub_heading);
            this._subHeading.Text = Core.Resources.Strings.SettingsUnitsSubHeading;
            this._siUnit = _main.FindViewById<TextView>(Resource.Id.settings_si_unit);
            this._siUnit.Text = Core.Resources.Strings.SettingsUnitsSiUnit;
            this._otherUnit = _main.FindViewById<TextView>(Resource.Id.settings_other_unit);
            this._otherUnit.Text = Core.Resources.Strings.SettingsUnitOtherUnit;
            this._switchSiUnit = _main.FindViewById<SwitchCompat>(Resource.Id.settings_switch_si_unit);
            this._switchOtherUnit = _main.FindViewById<SwitchCompat>(Resource.Id.settings_switch_other_unit);


            var set = this.CreateBindingSet<SettingsUnitsFragment, UnitSettingsViewModel>();

            // For(v => v.Checked) targets the switch's checked state, linking it to CheckedSi
            // through MvvmCross instead of a handler here.
            set.Bind(_switchSiUnit).For(v => v.Checked).To(x => x.CheckedSi);
            set.Bind(_switchOtherUnit).For(v => v.Checked).To(x => x.CheckedOther);

            // Nothing in the set is bound until Apply runs.
            set.Apply();

            return this._main;
        }

        /// <summary>
        /// Performs cleanup once the fragment's view has been destroyed.
        /// </summary>
        public override void OnDestroyView()
        {
            // Base cleanup runs first; each wrapper is then disposed and its field nulled so no
            // later code reaches a released wrapper.
            base.OnDestroyView();

            this._main.Dispose();
            this._main = null;

            this._heading.Dispose();
            this._heading = null;

            this._subHeading.Dispose();
            this._subHeading = null;

            this._siUnit.Dispose();
            this._siUnit = null;

            this._otherUnit.Dispose();
            this._otherUnit = null;

            this._switchSiUnit.Dispose();
            this._switchSiUnit = null;

            this._switchOtherUnit.Dispose();
            this._switchOtherUnit = null;
        }
    }
}
