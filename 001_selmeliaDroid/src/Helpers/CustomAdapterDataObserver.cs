/*
 * Adapter observer that has its owning CustomFilledRecyclerView re-check the empty-view visibility
 * whenever the adapter reports a full change, an insertion or a removal.
 */
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class CustomAdapterDataObserver : RecyclerView.AdapterDataObserver
    {
        /// <summary>
        /// Set once in the constructor; each overridden callback calls back into this view.
        /// </summary>
        private CustomFilledRecyclerView _recyclerView;

        public CustomAdapterDataObserver(CustomFilledRecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
        }

        /// <summary>
        /// Moves and item-range changes are not overridden, so they leave the visibility as it was.
        /// </summary>
        public override void OnChanged()
        {
            base.OnChanged();
            _recyclerView.InitEmptyView();
        }

        public override void OnItemRangeInserted(int positionStart, int itemCount)
        {
            base.OnItemRangeInserted(positionStart, itemCount);
            _recyclerView.InitEmptyView();
        }

        public override void OnItemRangeRemoved(int positionStart, int itemCount)
        {
            base.OnItemRangeRemoved(positionStart, itemCount);
            _recyclerView.InitEmptyView();
        }
    }
}
