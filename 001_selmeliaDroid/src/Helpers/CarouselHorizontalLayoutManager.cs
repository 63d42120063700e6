/*
 * Scales each laid-out child of a horizontal RecyclerView by the distance of its centre from the
 * list's centre. The centred item is drawn at full size, and items shrink linearly to 85% once
 * their centre is 90% of the half-width away. The scale is recomputed after every layout pass and
 * after every scroll step along the manager's orientation. A scroll request along the other axis
 * returns 0, so it moves nothing.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class CarouselHorizontalLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// Fraction of size removed at the farthest distance: 1 - 0.15 gives the minimum scale of
        /// 0.85.
        /// </summary>
        private readonly float _shrinkAmount = 0.15f;
        /// <summary>
        /// Fraction of the half-width at which shrinking stops; beyond it every child keeps the
        /// minimum scale.
        /// </summary>
        private readonly float _shrinkDistance = 0.9f;

        public CarouselHorizontalLayoutManager(Context context) : base(context, LinearLayoutManager.Horizontal, false)
        {
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // The base layout must run first, so that children have decorated positions to
            // measure.
            base.OnLayoutChildren(recycler, state);

            float midpoint = Width / 2f;
            float d0 = 0f;
            float d1 = _shrinkDistance * midpoint;
            float s0 = 1f;
            float s1 = 1f - _shrinkAmount;
            for (int i = 0; i < ChildCount; ++i)
            {
                var child = GetChildAt(i);
                float childMidpoint = (GetDecoratedRight(child) + GetDecoratedLeft(child)) / 2f;
                // Clamping the distance to d1 keeps the scale from dropping below s1.
                float d = Math.Min(d1, Math.Abs(midpoint - childMidpoint));
                // Linear interpolation from s0 to s1. For example, Width 1000 gives midpoint 500
                // and d1 450; a child centred at 275 has d 225, so its scale is 1 - 0.15 × 225/450
                // = 0.925.
                float scale = s0 + (s1 - s0) * (d - d0) / (d1 - d0);
                child.ScaleX = scale;
                child.ScaleY = scale;
            }
        }

        public override int ScrollVerticallyBy(int dy, RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // Rescales only while the manager is vertical; otherwise it reports that nothing
            // scrolled.
            if (Orientation == LinearLayoutManager.Vertical)
            {
                int scrolled = base.ScrollVerticallyBy(dy, recycler, state);
                float midpoint = Height / 2f;
                float d0 = 0f;
                float d1 = _shrinkDistance * midpoint;
                float s0 = 1f;
                float s1 = 1f - _shrinkAmount;
                for (int i = 0; i < ChildCount; ++i)
                {
                    var child = GetChildAt(i);
                    float childMidpoint = (GetDecoratedBottom(child) + GetDecoratedTop(child)) / 2f;
                    float d = Math.Min(d1, Math.Abs(midpoint - childMidpoint));
                    float scale = s0 + (s1 - s0) * (d - d0) / (d1 - d0);
                    child.ScaleX = scale;
                    child.ScaleY = scale;
                }
                return scrolled;
            }
            return 0;
        }

        public override int ScrollHorizontallyBy(int dx, RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            if (Orientation == LinearLayoutManager.Horizontal)
            {
                // Scroll first, then rescale the children at their new positions; the returned
                // value is the distance the base actually moved.
                int scrolled = base.ScrollHorizontallyBy(dx, recycler, state);
                float midpoint = Width / 2f;
                float d0 = 0f;
                float d1 = _shrinkDistance * midpoint;
                float s0 = 1f;
                float s1 = 1f - _shrinkAmount;
                for (int i = 0; i < ChildCount; ++i)
                {
                    var child = GetChildAt(i);
                    float childMidpoint = (GetDecoratedRight(child) + GetDecoratedLeft(child)) / 2f;
                    float d = Math.Min(d1, Math.Abs(midpoint - childMidpoint));
                    float scale = s0 + (s1 - s0) * (d - d0) / (d1 - d0);
                    child.ScaleX = scale;
                    child.ScaleY = scale;
                }
                return scrolled;
            }
            return 0;
        }
    }
}
