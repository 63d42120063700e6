/*
 * Shows the onboarding pager during login: a swipeable ViewPager of four text pages with a
 * TabLayout indicator. OnCreateView locks the top activity to portrait, keeps the fragment
 * instance across configuration changes and creates a waiting overlay. It then calls
 * SetFragmentWelcome to inflate and wire up the pager. OnDestroyView undoes these steps: it
 * unlocks the orientation and hides and disposes the overlay before releasing the view.
 */
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using selmelia.Core.Model.OnBoarding;
using selmelia.Core.ViewModels;
using selmelia.Droid.Adapter.ViewPager;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Strings = selmelia.Core.Resources.Strings;

namespace selmelia.Droid.Fragments
{
    [LoginContentPresentation]
    public class WelcomeFragment : BaseFragment<WelcomeViewModel> ,View.IOnTouchListener
    {
        private ViewGroup container;
        private View view;
        public Waiting _waiting;


        public WelcomeFragment()
        {
        }

        public WelcomeFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            TopActivity.RequestedOrientation = ScreenOrientation.Portrait;
            RetainInstance = true;
            // The container is kept because SetFragmentWelcome, which is public, clears it again
            // each time it builds the view.
            this.container = container;

            base.OnCreateView(inflater, container, savedInstanceState);

            this.container.RemoveAllViewsInLayout();
            // Kept in a public field so the overlay can be reached from outside; it is hidden and
            // disposed only in OnDestroyView.
            _waiting = WaitingExtension.Waiting(TopActivity);
            return SetFragmentWelcome();
        }

        public View SetFragmentWelcome()
        {
            container.RemoveAllViewsInLayout();
            view = this.BindingInflate(Resource.Layout.OnBoarding_view, null);
            Adapter.ViewPager.ViewPager viewPager = view.FindViewById<Adapter.ViewPager.ViewPager>(Resource.Id.viewpager_onboarding);
            viewPager.IsPagingEnabled = true;
            TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
            OnBoardingViewPagerAdapter adapter = new OnBoardingViewPagerAdapter(Context, SetOnboardingContent(), viewPager, ViewModel);
            viewPager.Adapter = adapter;
            viewPager.SetOnTouchListener(this);

            // Passing true makes the tabs rebuild whenever the adapter's data set changes.
            tabLayout.SetupWithViewPager(viewPager, true);

            return view;
        }

        /// <summary>
        /// Returning false leaves every touch unconsumed, so the pager still handles its own
        /// swipes.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }

        public override void OnDestroyView()
        {
            if (TopActivity != null)
            {
                // The null check covers the case where the fragment is already detached from any
                // activity when its view is torn down.
                TopActivity.RequestedOrientation = ScreenOrientation.Unspecified;
            }

            if (_waiting != null)
            {
                _waiting.Hidden = true;
                _waiting.DisposeIfDisposable();
            }
            
            base.OnDestroyView();
            // view is assigned only in SetFragmentWelcome; disposing it after base.OnDestroyView
            // releases the wrapper for the destroyed layout.
            view.Dispose();
            view = null;

        }

        private List<OnBoardingDataModel> SetOnboardingContent()
        {
            List<OnBoardingDataModel> onBoardingPages = new List<OnBoardingDataModel>();
            // The pager shows the pages in list order, from the first onboarding text to the
            // vehicle description.
            onBoardingPages.Add(new OnBoardingDataModel(Strings.OnBoardingTextFirst));
            onBoardingPages.Add(new OnBoardingDataModel(Strings.OnBoardingBetaText));
            onBoardingPages.Add(new OnBoardingDataModel(Strings.OnBoardingTextLocationBLE));
            onBoardingPages.Add(new OnBoardingDataModel(Strings.OnBoardingTextDescriptionVehicle));

            return onBoardingPages;
        }
    }
}
