/*
 * Builds each welcome page in code as a vertical layout holding the page's text and one button, in
 * the order of the given list. Every page but the last gets a Next button that scrolls the
 * supplied ViewPager to the following page. The last page's button runs the view model's
 * ClickCheckCommand.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using selmelia.Core.Model.OnBoarding;
using selmelia.Core.ViewModels;
using Strings = selmelia.Core.Resources.Strings;

namespace selmelia.Droid.Adapter.ViewPager
{
    /// <summary>
    /// Welcome carousel: one page per text; "Next" turns to the following page and the last
    /// page's start button finishes the welcome step.
    /// </summary>
    public class OnBoardingViewPagerAdapter : PagerAdapter
    {
        private readonly Context _context;
        private readonly List<OnBoardingDataModel> _pages;
        private readonly ViewPager _viewPager;
        private readonly WelcomeViewModel _viewModel;

        public OnBoardingViewPagerAdapter(Context context, List<OnBoardingDataModel> pages, ViewPager viewPager, WelcomeViewModel viewModel)
        {
            _context = context;
            _pages = pages;
            _viewPager = viewPager;
            _viewModel = viewModel;
        }

        public override int Count => _pages.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var page = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            page.AddView(new TextView(_context) { Text = _pages[position].Text });

            var button = new Button(_context);
            // With three pages, positions 0 and 1 show Next and position 2 shows the start button.
            // A single page shows only the start button.
            if (position < _pages.Count - 1)
            {
                button.Text = Strings.Next;
                // The lambda captures this page's position, so the click always moves to position
                // + 1 with smooth scrolling.
                button.Click += (sender, e) => _viewPager.SetCurrentItem(position + 1, true);
            }
            else
            {
                button.Text = Strings.WelcomeButton;
                button.Click += (sender, e) => _viewModel.ClickCheckCommand.Execute();
            }
            page.AddView(button);

            container.AddView(page);
            return page;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // The object is the LinearLayout returned by InstantiateItem.
            container.RemoveView((View)@object);
        }
    }
}
