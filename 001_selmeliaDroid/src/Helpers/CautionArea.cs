/*
 * Custom view that strokes one arc of an ellipse whose bounding box is centred at (XCoordinate,
 * YCoordinate) with radii RadiusX and RadiusY. Init copies the current property values into the
 * paint and the bounding rectangle. Property changes therefore reach the drawing only after Init
 * runs again, or after RectF is assigned directly; the constructor's call uses the field defaults.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace selmelia.Droid.Helpers
{
    public class CautionArea : View
    {
        private Paint paint;
        private float radiusX, radiusY, xCoordinate, yCoordinate, strokeWidth;
        private RectF rectF;
        private Color colorCautionArea;
        private float startAngle, sweepAngle;

        public float RadiusX { get => radiusX; set => radiusX = value; }
        public float RadiusY { get => radiusY; set => radiusY = value; }
        public float XCoordinate { get => xCoordinate; set => xCoordinate = value; }
        public float YCoordinate { get => yCoordinate; set => yCoordinate = value; }
        public float StrokeWidth { get => strokeWidth; set => strokeWidth = value; }
        public float StartAngle { get => startAngle; set => startAngle = value; }
        public float SweepAngle { get => sweepAngle; set => sweepAngle = value; }
        public RectF RectF { get => rectF; set => rectF = value; }
        public Color ColorCautionArea { get => colorCautionArea; set => colorCautionArea = value; }

        public CautionArea(Context c) : base(c)
        {
            Init();
        }

        /// <summary>
        /// Rebuilds the paint and the bounds from the current fields. For example, centre (100, 50)
        /// with radii 40 and 20 gives left 60, top 30, right 140 and bottom 70.
        /// </summary>
        public void Init()
        {
            paint = new Paint();
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = StrokeWidth;
            paint.AntiAlias = true;
            paint.Color = ColorCautionArea;

            RectF = new RectF(xCoordinate - radiusX, yCoordinate - radiusY,
                xCoordinate + radiusX, yCoordinate + radiusY);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Because useCenter is false, only the curve from StartAngle through SweepAngle is
            // stroked, with no lines to the centre.
            canvas.DrawArc(RectF, StartAngle, SweepAngle, false, paint);
        }
    }
}
