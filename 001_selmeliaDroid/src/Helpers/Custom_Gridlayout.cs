/*
 * Grid layout manager created with a fixed number of columns, which it also keeps in a field.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class Custom_Gridlayout : GridLayoutManager
    {
        int columns;

        public Custom_Gridlayout(Context context, int columns) : base(context, columns)
        {
            this.columns = columns;
        }
    }
}
