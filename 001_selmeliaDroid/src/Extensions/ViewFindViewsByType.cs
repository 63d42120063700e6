/*
 * Collects every descendant view of a given type by walking the view tree depth first.
 */
using System.Collections.Generic;
using Android.Views;

namespace selmelia.Droid.Extensions
{
    public static class ViewFindViewsByType
    {
        public static List<T> FindViewsByType<T>(this ViewGroup parent) where T : View
        {
            List<T> views = new List<T>();

            var childCount = parent.ChildCount;
            for (var i = 0; i < childCount; i++)
            {
                var child = parent.GetChildAt(i);

                // A group's matching descendants are added before the group itself, so a matching
                // group appears after its matching children; the parent itself is never included.
                if (child is ViewGroup childGroup)
                    views.AddRange(childGroup.FindViewsByType<T>());

                if (child is T childT)
                    views.Add(childT);

            }

            return views;
        }


    }
}
