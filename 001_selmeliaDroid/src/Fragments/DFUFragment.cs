/*
 * Shows firmware update (DFU) progress and controls, hiding some of the host screen's chrome when
 * shown as an ordinary fragment. OnCreateView inflates the layout and passes it to SetupBinding,
 * which sets the fixed heading texts and binds the labels, progress bars and four action buttons
 * to the DFUViewModel. PresentationAttribute chooses the presentation from the type of the top
 * activity, and OnCreateView calls that same method to decide whether to hide the host controls.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Content;
using Android.Widget;
using selmelia.Core.Resources;
using static Android.Views.View;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using System.Security.Cryptography;
using MvvmCross.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using selmelia.Core.ViewModels;
using selmelia.Droid.Infrastructure;
using selmelia.Droid.Activities;
using selmelia.Droid.Extensions;
using AndroidX.AppCompat.Widget;
using MvvmCross.Base;

namespace selmelia.Droid.Fragments
{
    [FragmentPresentation]
    public class DFUFragment : BaseFragment<DFUViewModel>, IMvxOverridePresentationAttribute
    {
        /// <summary>
        /// These view references are filled in SetupBinding and stay null until OnCreateView has
        /// run.
        /// </summary>
        private TextView _statusValue;
        private AppCompatButton _startButton;
        private AppCompatButton _pauseButton;
        private AppCompatButton _abortButton;
        private AppCompatButton _resumeButton;

        /// <summary>
        /// Android needs a parameterless constructor to recreate the fragment after a configuration
        /// change or process restore.
        /// </summary>
        public DFUFragment()
        {

        }

        /// <summary>
        /// Xamarin calls this constructor when it wraps an existing Java instance, so it must only
        /// forward to the base.
        /// </summary>
        public DFUFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is discarded; the returned view comes from the binding-aware inflate
            // below, so its bindings use this fragment's binding context.
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_dfu, null);

            // The request argument is not read, so null is fine here. The exact-type comparison
            // matches only when the top activity is not a LoginContentActivity, so the status bar
            // connect and help controls are hidden only outside the login flow.
            if (PresentationAttribute(null).GetType() == typeof(FragmentPresentationAttribute))
            {
                (Activity as MainView)._statusBarConnectButton.Visibility = ViewStates.Gone;
                (Activity as MainView)._statusBarConnectButtonBackground.Visibility = ViewStates.Gone;
                (Activity as MainView)._helpButtonBackground.Visibility = ViewStates.Gone;
                (Activity as MainView)._helpButtonLayout.Visibility = ViewStates.Gone;
            }
            return SetupBinding(view);
        }

        public View SetupBinding(View view)
        {
            // Headings get their localized text once here; they are not bound and will not follow
            // later changes to the view model.
            view.FindViewById<TextView>(Resource.Id.dfu_heading_status).Text = Strings.DFUUiHeadingStatus;
            view.FindViewById<TextView>(Resource.Id.dfu_heading_progress).Text = Strings.DFUUiHeadingProgress;
            view.FindViewById<TextView>(Resource.Id.dfu_total_progress_field).Text = Strings.DFUUiTotalProgressField;
            view.FindViewById<TextView>(Resource.Id.dfu_status_field).Text = Strings.DFUUiStepProgressField;

            _statusValue = view.FindViewById<TextView>(Resource.Id.dfu_status_value);
            var percentTotal = view.FindViewById<TextView>(Resource.Id.dfu_percent_total);
            var partProgres = view.FindViewById<TextView>(Resource.Id.dfu_part_progres);
            var totalProgress = view.FindViewById<ProgressBar>(Resource.Id.dfu_total_progress);
            var percentStep = view.FindViewById<ProgressBar>(Resource.Id.dfu_status_progress);
            var progressAverageSpeed = view.FindViewById<ProgressBar>(Resource.Id.dfu_average_speed);
            _startButton = view.FindViewById<AppCompatButton>(Resource.Id.dfu_action_start);
            _pauseButton = view.FindViewById<AppCompatButton>(Resource.Id.dfu_action_pause);
            _abortButton = view.FindViewById<AppCompatButton>(Resource.Id.dfu_action_abort);
            _resumeButton = view.FindViewById<AppCompatButton>(Resource.Id.dfu_action_resume);


            // Nothing below updates the views until Apply is called at the end of this method.
            var set = this.CreateBindingSet<DFUFragment, DFUViewModel>();

            set.Bind(_statusValue).For(x => x.Text).To(x => x.DFUStateText);

            set.Bind(percentTotal).For(x => x.Text).To(x => x.PartProgressText);

            set.Bind(partProgres).For(x => x.Text).To(x => x.AverageSpeedText);

            // Progress values are cast to int inside the binding expression and then passed
            // through the float-to-progress converter before reaching ProgressBar.Progress.
            set.Bind(totalProgress).For(x => x.Progress).To(x => (int)x.TotalProgress).WithConversion(Converter.Converters.FloatToProgressConverter);

            set.Bind(percentStep).For(x => x.Progress).To(x => (int)x.StepProgress).WithConversion(Converter.Converters.FloatToProgressConverter);

            set.Bind(progressAverageSpeed).For(x => x.Progress).To(x => (int)x.PartProgress).WithConversion(Converter.Converters.FloatToProgressConverter);

            // Each action button gets two bindings, its command for clicks and a
            // bool-to-visibility binding, so the view model decides which buttons appear in each
            // DFU state.
            set.Bind(_startButton).To(x => x.StartCommand);
            set.Bind(_startButton).For(x => x.Visibility).To(x => x.StartVisible).WithConversion(Converter.Converters.BoolToVisibilityStatesConverter);

            set.Bind(_pauseButton).To(x => x.PauseCommand);
            set.Bind(_pauseButton).For(x => x.Visibility).To(x => x.PauseVisible).WithConversion(Converter.Converters.BoolToVisibilityStatesConverter);

            set.Bind(_abortButton).To(x => x.AbortCommand);
            set.Bind(_abortButton).For(x => x.Visibility).To(x => x.AbortVisible).WithConversion(Converter.Converters.BoolToVisibilityStatesConverter);

            set.Bind(_resumeButton).To(x => x.ResumeCommand);
            set.Bind(_resumeButton).For(x => x.Visibility).To(x => x.ResumeVisible).WithConversion(Converter.Converters.BoolToVisibilityStatesConverter);


            // Binds the waiting indicator owned by the current top activity, not a view in this
            // layout, to the view model's WaitingModel.
            set.Bind(TopActivity.Waiting()).To(vm => vm.WaitingModel);
            set.Apply();

            return view;
        }
        /// <summary>
        /// Because the fragment implements IMvxOverridePresentationAttribute, MvvmCross uses this
        /// result instead of the class attribute. It returns LoginContentPresentation only when a
        /// LoginContentActivity is on top, and FragmentPresentationAttribute in every other case.
        /// </summary>
        public MvxBasePresentationAttribute PresentationAttribute(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            if (TopActivity.GetType() == typeof(LoginContentActivity))
            {
                return new LoginContentPresentation();
            }
            else
            {
                return new FragmentPresentationAttribute();
            }
        }
    }
}
