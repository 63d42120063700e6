/*
 * Reads the first child of a BottomNavigationView and casts it to the bottom navigation menu view
 * type.
 */
using Android.Content;
using Android.Util;
using Google.Android.Material.BottomNavigation;

namespace selmelia.Droid.Helpers
{
	public class BottomNavigationViewHelper
	{
		public static void disableShiftMode(BottomNavigationView view)
		{
			var menuView = (BottomNavigationMenuView)view.GetChildAt(0);
		}
	}
}
