/*
 * Draws a signal-strength style icon: three concentric stroked arcs of shrinking radius above a
 * small filled dot, all centered on the middle of a square whose side is _sizeLayout. The
 * constructor converts the dp sizes to pixels, and InitLayout then builds the layout parameters,
 * paints and arc bounds from those pixel values. The color setters write into the paints that
 * InitLayout creates and schedule a redraw. OnDraw only reads the precomputed rectangles and
 * paints.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidX.Core.Content;

namespace selmelia.Droid
{
    public class ConnectionStrengthLayout : RelativeLayout
    {
        Paint _paint100;
        Paint _paint75;
        Paint _paint50;
        Paint _paint0;

        Color _color100;
        Color _color75;
        Color _color50;
        Color _color0;

        float StrokeWitdh;
        float _radius;
        float _sizeLayout;

        RectF _connect100;
        RectF _connect75;
        RectF _connect50;

        /// <summary>
        /// Radius of the center dot and also the extra height kept below the center line; at
        /// density 2, StrokeWitdh is 2 * 2 + 0.5 = 4.5, so this is 5.4 pixels.
        /// </summary>
        float circleMultiply;

        public Color Color100
        {
            get { return _color100; }
            set
            {
                _color100 = value;
                _paint100.Color = _color100;
                this.PostInvalidate();
            }
        }

        public Color Color75
        {
            get { return _color75; }
            set
            {
                _color75 = value;
                _paint75.Color = _color75;
                this.PostInvalidate();
            }
        }

        public Color Color50
        {
            get { return _color50; }
            set
            {
                _color50 = value;
                _paint50.Color = _color50;
                this.PostInvalidate();
            }
        }

        public Color Color0
        {
            get { return _color0; }
            set
            {
                _color0 = value;
                _paint0.Color = _color0;
                this.PostInvalidate();
            }
        }

        /// <summary>
        /// layoutSize and radius are in dp; every conversion happens before InitLayout because it
        /// reads these pixel fields.
        /// </summary>
        public ConnectionStrengthLayout(Context context, float layoutSize, float radius) : base(context)
        {
            _radius = GetDp(radius);
            StrokeWitdh = GetDp(2);
            circleMultiply = StrokeWitdh * 1.2f;
            _sizeLayout = GetDp(layoutSize);

            InitLayout();
        }

        public void InitLayout()
        {
            // Height covers only the upper half of the square plus the dot radius, since the arcs
            // and the dot all sit above the center line; a 40 dp size at density 2 gives 80.5 / 2
            // + 5.4 = 45.65, truncated to 45 pixels.
            RelativeLayout.LayoutParams layoutParams = new LayoutParams((int)(_radius * 2), (int)(_sizeLayout / 2 + circleMultiply));
            layoutParams.AddRule(LayoutRules.AlignParentEnd);
            layoutParams.AddRule(LayoutRules.AlignParentTop);

            var currentDensity = Context.Resources.DisplayMetrics.Density;
            // The 28 dp offset is rounded up to whole pixels, so density 2.625 gives 73.5 and then
            // 74.
            double marginTop = Math.Ceiling(28 * currentDensity);
            this.SetY((int)marginTop);

            // End padding is 20 raw pixels, not converted from dp.
            this.SetPaddingRelative(0, 0, 20, 0);

            LayoutParameters = layoutParams;
            SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.whiteTransparent)));

            // Each paint starts from whatever its color property holds at this point, and the
            // setters keep it in step later; the three arc paints stroke with round caps.
            _paint100 = new Paint();
            _paint100.SetStyle(Paint.Style.Stroke);
            _paint100.Color = Color100;
            _paint100.StrokeCap = Paint.Cap.Round;
            _paint100.StrokeWidth = StrokeWitdh;
            _paint100.AntiAlias = true;

            _paint75 = new Paint();
            _paint75.SetStyle(Paint.Style.Stroke);
            _paint75.Color = Color75;
            _paint75.StrokeCap = Paint.Cap.Round;
            _paint75.StrokeWidth = StrokeWitdh;
            _paint75.AntiAlias = true;

            _paint50 = new Paint();
            _paint50.SetStyle(Paint.Style.Stroke);
            _paint50.Color = Color50;
            _paint50.StrokeCap = Paint.Cap.Round;
            _paint50.StrokeWidth = StrokeWitdh;
            _paint50.AntiAlias = true;

            // The dot paint fills rather than strokes, so its cap and stroke width do not shape
            // the circle.
            _paint0 = new Paint();
            _paint0.SetStyle(Paint.Style.Fill);
            _paint0.Color = Color0;
            _paint0.StrokeCap = Paint.Cap.Round;
            _paint0.StrokeWidth = StrokeWitdh;
            _paint0.AntiAlias = true;

            _connect100 = new RectF();
            _connect75 = new RectF();
            _connect50 = new RectF();

            // Each arc's bounds are a square around the shared center; the inner two use three
            // quarters and one half of the radius, so a 20.5 pixel radius gives half-sides of
            // 20.5, 15.375 and 10.25.
            _connect100.Set(_sizeLayout / 2 - _radius, _sizeLayout / 2 - _radius, _sizeLayout / 2 + _radius, _sizeLayout / 2 + _radius);
            _connect75.Set(_sizeLayout / 2 - _radius / 4 * 3, _sizeLayout / 2 - _radius / 4 * 3, _sizeLayout / 2 + _radius / 4 * 3, _sizeLayout / 2 + _radius / 4 * 3);
            _connect50.Set(_sizeLayout / 2 - _radius / 4 * 2, _sizeLayout / 2 - _radius / 4 * 2, _sizeLayout / 2 + _radius / 4 * 2, _sizeLayout / 2 + _radius / 4 * 2);

            // ViewGroups skip OnDraw by default, and without this call nothing here would be
            // painted.
            this.SetWillNotDraw(false);

            this.PostInvalidate();
            this.BringToFront();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Angles run clockwise from the positive x axis, so the spans 230–305, 235–300 and
            // 240–295 are all centered on 267.5 degrees, just left of straight up, and each inner
            // arc is a little narrower.
            canvas.DrawArc(_connect100, 230, 75, false, _paint100);
            canvas.DrawArc(_connect75, 235, 65, false, _paint75);
            canvas.DrawArc(_connect50, 240, 55, false, _paint50);
            // The dot's center sits one radius above the shared center, so its lowest point rests
            // on the center line.
            canvas.DrawCircle(_sizeLayout / 2, _sizeLayout / 2 - circleMultiply, circleMultiply, _paint0);
        }

        /// <summary>
        /// Scales dp by the application-wide display density and then adds 0.5, so 2 dp at density
        /// 3 gives 6.5.
        /// </summary>
        static private float GetDp(float input)
        {
            var currentDensity = Android.App.Application.Context.Resources.DisplayMetrics.Density;
            return input * currentDensity + 0.5f;
        }
    }
}
