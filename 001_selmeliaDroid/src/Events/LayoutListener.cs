/*
 * Turns Android's global layout callback into a .NET Layout event, raised with null event args.
 */
using Android.Views;
using System;

namespace selmelia.Droid.Events
{
    public class LayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        public event EventHandler Layout;

        public void OnGlobalLayout()
        {
            Layout?.Invoke(this, null);
        }
    }
}
