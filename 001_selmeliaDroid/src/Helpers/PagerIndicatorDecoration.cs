/*
 * Item decoration that reserves a strip below each item and draws a row of page indicators over
 * the list, one short line per page. The page count is the adapter's item count divided by the
 * number of items per page, using integer division. OnDrawOver centres the row horizontally at the
 * bottom and draws every indicator in one colour. It then finds the first visible item and draws a
 * highlight in the other colour at that position, shortened from the left in proportion to how far
 * the item has scrolled off the left edge. All sizes are in dp, converted with the system display
 * density.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views.Animations;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

namespace selmelia.Droid.Helpers
{
    public class PagerIndicatorDecoration : RecyclerView.ItemDecoration
    {
        /// <summary>
        /// Items per page; the adapter count is divided by it with integer division, so it must not
        /// be zero.
        /// </summary>
        private int recyclerViewInFocus;

        /// <summary>
        /// Both colours are resolved once per instance from the application context.
        /// </summary>
        private int colorActive = ContextCompat.GetColor(Application.Context, Resource.Color.hooty_green);
        private int colorInactive = ContextCompat.GetColor(Application.Context, Resource.Color.btn_hovering);

        /**
         * Height of the space the indicator takes up at the bottom of the view.
         */
        private int _indicatorHeight = (int)(DP * 16);

        /**
         * Indicator stroke width.
         */
        private float _indicatorStrokeWidth = DP * 10;

        /**
         * Indicator width.
         */
        private float _indicatorItemLength = DP * 4;

        /**
         * Padding between indicators.
         */
        private float _indicatorItemPadding = DP * 10;

        /**
         * Some more natural animation interpolation
         */
        private IInterpolator mInterpolator = new AccelerateDecelerateInterpolator();

        /// <summary>
        /// One shared paint; its colour is switched between the indicator pass and the highlight
        /// pass.
        /// </summary>
        private Paint _paint = new Paint();

        public PagerIndicatorDecoration(int recyclerViewinFocus)
        {
            _paint.StrokeCap = Paint.Cap.Round;
            _paint.StrokeWidth = _indicatorStrokeWidth;
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.AntiAlias = true;

            _paint.StrokeCap = Paint.Cap.Round;

            this.recyclerViewInFocus = recyclerViewinFocus;
        }

        public override void GetItemOffsets(Rect outRect, Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            outRect.Bottom = _indicatorHeight;
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);
            var itemCount = 0;
            if (parent.GetAdapter().ItemCount / (float)recyclerViewInFocus ==
                parent.GetAdapter().ItemCount / (recyclerViewInFocus))
            {
                // Integer division drops a partial page: 7 items with 2 per page give 3
                // indicators.
                itemCount = parent.GetAdapter().ItemCount / recyclerViewInFocus;
            }
            else
            {
                itemCount = parent.GetAdapter().ItemCount / recyclerViewInFocus;
            }

            // With density 2, each indicator is 8 px long and each gap is 20 px. Three indicators
            // give 24 + 40 = 64 px, so on a list 1080 px wide the row starts at (1080 - 64) / 2 =
            // 508.
            float totalLength = _indicatorItemLength * itemCount;
            float paddingBetweenItems = Math.Max(0, itemCount - 1) * _indicatorItemPadding;
            float indicatorTotalWidth = totalLength + paddingBetweenItems;
            float indicatorStartX = (parent.Width - indicatorTotalWidth) / 2F;

            // Centre line of a strip _indicatorHeight tall at the bottom of the list.
            float indicatorPosY = parent.Height - _indicatorHeight / 2F;

            DrawInactiveIndicators(c, indicatorStartX, indicatorPosY, itemCount);

            LinearLayoutManager layoutManager = (LinearLayoutManager)parent.GetLayoutManager();
            int activePosition = layoutManager.FindFirstVisibleItemPosition();

            // With no visible item, for example an empty adapter, only the row without a highlight
            // is drawn.
            if (activePosition == RecyclerView.NoPosition)
            {
                return;
            }

            Android.Views.View activeChild = layoutManager.FindViewByPosition(activePosition);
            int left = activeChild.Left;
            int width = activeChild.Width;

            // left is 0 or negative while the item scrolls out to the left, so -left/width runs
            // from 0 up to just under 1. For example, left -150 and width 600 give 0.25, which the
            // accelerate-decelerate curve maps to about 0.15.
            float progress = mInterpolator.GetInterpolation(left * -1 / (float)width);

            DrawHighlights(c, indicatorStartX, indicatorPosY, activePosition, progress, itemCount);
        }

        private void DrawInactiveIndicators(Canvas c, float indicatorStartX, float indicatorPosY, int itemCount)
        {
            _paint.Color = new Color(colorActive);

            // Each slot advances by one indicator length plus one gap.
            float itemWidth = _indicatorItemLength + _indicatorItemPadding;
            float start = indicatorStartX;
            for (int i = 0; i < itemCount; i++)
            {
                c.DrawLine(start, indicatorPosY, start + _indicatorItemLength, indicatorPosY, _paint);
                start += itemWidth;
            }
        }

        private void DrawHighlights(Canvas c, float indicatorStartX, float indicatorPosY, int highlightPosition, float progress, int itemCount)
        {
            _paint.Color = new Color(colorInactive);

            float itemWidth = _indicatorItemLength + _indicatorItemPadding;

            // An item that has fully settled highlights its whole slot.
            if (progress == 0F)

            {
                float highlightStart = indicatorStartX + itemWidth * highlightPosition;
                c.DrawLine(highlightStart, indicatorPosY, highlightStart + _indicatorItemLength, indicatorPosY, _paint);
            }
            else
            {
                float highlightStart = indicatorStartX + itemWidth * highlightPosition;
                // The highlight loses its left part in proportion to progress: with an 8 px
                // indicator and progress 0.25, it starts 2 px in and is 6 px long.
                float partialLength = _indicatorItemLength * progress;

                c.DrawLine(highlightStart + partialLength, indicatorPosY, highlightStart + _indicatorItemLength, indicatorPosY, _paint);
            }
        }

        /// <summary>
        /// Pixels per dp from the system resources; because the field is static, it is set before
        /// any instance initialiser that multiplies by it runs.
        /// </summary>
        private static float DP = Resources.System.DisplayMetrics.Density;
    }
}
