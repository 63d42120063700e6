/*
 * Fragment for the successful onboarding screen in the login content area. It inflates its layout
 * with binding support, fills the heading, the button and two hints from localized strings, and
 * binds the button to the view model's StartCommand.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core.ViewModels;
using selmelia.Core.Resources;
using selmelia.Droid.Infrastructure;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Init
{
    [LoginContentPresentation]
    public class SuccessfullyOnboardingFragment : BaseFragment<SuccessfullyOnboardingViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Clears any views already in the container so this layout does not stack on top of a
            // previous screen.
            container.RemoveAllViewsInLayout();
            
            var view = this.BindingInflate(Resource.Layout.fragment_successfully_onboarding, null);

            var heading = view.FindViewById<TextView>(Resource.Id.SuccessfullyStartHeading);
                heading.Text = Strings.SuccessfullyStartHeadingText;
            var button = view.FindViewById<AppCompatButton>(Resource.Id.SuccessfullyStartButton);
                button.Text = Strings.SuccessfullyStartButtonText;
            var bigHint = view.FindViewById<TextView>(Resource.Id.SuccessfullyStartBigHint);
                bigHint.Text = Strings.SuccessfullyStartBigHintText;
            var smallHint = view.FindViewById<TextView>(Resource.Id.SuccessfullyStartSmallHint);
                smallHint.Text = Strings.SuccessfullyStartSmallHintText;

            var set = this.CreateBindingSet<SuccessfullyOnboardingFragment, SuccessfullyOnboardingViewModel>();

            // Only the button is bound; the texts are set once and do not follow the view model.
            set.Bind(button).To(vm => vm.StartCommand);

            // Apply activates the binding; without it, tapping the button would not run the
            // command.
            set.Apply();

            return view;
        }

    }
}
