/*
 * Builds the onboarding screen that asks the user a yes/no question before login. It inflates the
 * layout through MvvmCross so that bindings can attach, fills every label and both buttons from
 * the shared Strings resources, and binds the Yes and No buttons to the view model's commands. All
 * of the work happens in OnCreateView, and the class keeps no fields.
 */
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core.Resources;
using selmelia.Droid.Infrastructure;
using selmelia.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Init
{
    [LoginContentPresentation]
    public class OnboardingLoginDecisionFragment : BaseFragment<OnboardingLoginDecisionViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Clears any views the container still holds, so the new screen does not stack on top
            // of an earlier one.
            container.RemoveAllViewsInLayout();

            var view = this.BindingInflate(Resource.Layout.fragment_onboarding_login_decision, null);

            view.FindViewById<TextView>(Resource.Id.onboarding_login_decision_heading).Text =
                Strings.OnboardingLoginDecisionHeadingText;

            AppCompatButton yesButton = view.FindViewById<AppCompatButton>(Resource.Id.onboarding_login_decision_button_yes);
            yesButton.Text = Strings.AlertYes;

            AppCompatButton noButton = view.FindViewById<AppCompatButton>(Resource.Id.onboarding_login_decision_button_no);
            noButton.Text = Strings.AlertNo;

            view.FindViewById<TextView>(Resource.Id.onboarding_login_decision_text_big).Text =
                Strings.OnboardingLoginDecisionBigHintText;

            view.FindViewById<TextView>(Resource.Id.onboarding_login_decision_text_small).Text =
                Strings.OnboardingLoginDecisionSmallHintText;

            // The bindings take effect only once Apply runs; after that, a button click runs
            // YesCommand or NoCommand.
            var set = this.CreateBindingSet<OnboardingLoginDecisionFragment, OnboardingLoginDecisionViewModel>();
            set.Bind(yesButton).To(vm => vm.YesCommand);
            set.Bind(noButton).To(vm => vm.NoCommand);
            set.Apply();

            return view;
        }
    }
}
