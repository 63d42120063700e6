/*
 * Draws a horizontal bar gauge. The left fifth of the view holds an optional icon. The right four
 * fifths hold a bar whose length is BarChartValue times the bar-area width, two vertical caution
 * markers and a background bitmap, all clipped to a rounded rectangle. Sizes are taken from the
 * first OnLayout only, and that call also turns the stored fraction into a pixel length, so a
 * value set before layout is scaled once the width is known. OnDraw loads and scales its bitmaps
 * on every pass.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using selmelia.Droid.Extensions;
using Xamarin.Essentials;
using static Android.Widget.RelativeLayout;

namespace selmelia.Droid
{
    public class DiagramBarChartLayout : RelativeLayout
    {
        /// <summary>
        /// The two percentages add up to 100, so the icon area and the bar area together span the
        /// full width.
        /// </summary>
        private static float _barChartWidthPercent = 80;
        private static float _iconWidthPercent = 20;

        public ImageView _backGround;
        Context _context;

        /// <summary>
        /// Becomes true after the first OnLayout; later layouts leave the sizes, stroke width and
        /// clip path as they were, even if the view is resized.
        /// </summary>
        bool _firstOnLayoutMeasurement;

        private Paint _barChartPaintCanvas;
        private Paint _minCautionPaintCanvas;
        private Paint _backGroundCanvas;
        private Paint _iconCanvas;

        private int _width;
        private int _height;

        private float _endX;
        private int _backgroundResId;
        private Color _color;
        private int _iconResId;

        private double _barChartValue;
        private double _drawValue;

        private float _barChartWidth;
        private float _iconWidth;

        private Path clipPath;

        public double CautionMax { get; set; }
        public double CautionMin { get; set; }

        public DiagramBarChartLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        [Register("selmelia.Droid.DiagramBarChartLayout")]
        public DiagramBarChartLayout(Context context) : base(context)
        {
            _context = context;
            InitCanvas();
        }

        public DiagramBarChartLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            InitCanvas();
        }

        /// <summary>
        /// Both Context constructors call this. The bar paint takes the current Color value, and
        /// the Color setter updates it afterwards. Both caution markers share one fixed 5 pixel
        /// gray stroke.
        /// </summary>
        private void InitCanvas()
        {
            _barChartPaintCanvas = new Paint();
            _barChartPaintCanvas.SetStyle(Paint.Style.Stroke);
            _barChartPaintCanvas.Color = Color;
            _barChartPaintCanvas.StrokeJoin = Paint.Join.Miter;
            _barChartPaintCanvas.AntiAlias = true;

            _minCautionPaintCanvas = new Paint();
            _minCautionPaintCanvas.SetStyle(Paint.Style.Stroke);
            _minCautionPaintCanvas.Color = Color.Gray;
            _minCautionPaintCanvas.StrokeWidth = 5;
            _minCautionPaintCanvas.AntiAlias = true;

            _backGroundCanvas = new Paint();
            _backGroundCanvas.AntiAlias = true;

            _iconCanvas = new Paint();
            _iconCanvas.AntiAlias = true;

            // GetIdentifier looks the drawable up by name at run time and returns 0 when no
            // resource of that name exists.
            _backgroundResId = _context.Resources.GetIdentifier($"background_barchart", "drawable", _context.PackageName);
        }

        #region PROPERTY
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                _barChartPaintCanvas.Color = _color;
                this.PostInvalidate();
            }
        }
        /// <summary>
        /// Setting this does not invalidate, so a new icon shows on the next redraw; 0 means no
        /// icon, which OnDraw checks.
        /// </summary>
        public int IconResId
        {
            get { return _iconResId; }
            set
            {
                _iconResId = value;
            }
        }
        /// <summary>
        /// Stored as a fraction of the bar area; before the first layout _barChartWidth is 0, so
        /// DrawValue stays 0 until OnLayout multiplies again.
        /// </summary>
        public double BarChartValue
        {
            get { return _barChartValue; }
            set
            {
                _barChartValue = value;
                DrawValue = value * _barChartWidth;
            }
        }
        public double DrawValue
        {
            get { return _drawValue; }
            set
            {
                _drawValue = value;

                this.PostInvalidate();
            }
        }
        #endregion

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            if (!_firstOnLayoutMeasurement)
            {
                _width = Width;
                _height = Height;

                this.SetWillNotDraw(false);

                // A width of 500 gives a bar area of 400 pixels and an icon area of 100 pixels.
                _barChartWidth = _width * 1.0f / 100.0f * _barChartWidthPercent;
                _iconWidth = _width * 1.0f / 100.0f * _iconWidthPercent;

                // A stroke as thick as the view, drawn along its vertical middle, fills the full
                // height of the bar.
                _barChartPaintCanvas.StrokeWidth = _height;

                // Re-derives the pixel length now that the width is known: BarChartValue 0.5 with
                // a 400 pixel bar area gives 200.
                DrawValue = _barChartValue * _barChartWidth;

                clipPath = new Path();
                // The clip covers the bar area only, from the icon edge to the right edge, with
                // corner radii of 50 passed through ToPx.
                clipPath.AddRoundRect(_iconWidth, 0, _width, _height, (float)50.ToPx(), (float)50.ToPx(), Path.Direction.Ccw);
                this.PostInvalidate();
                _firstOnLayoutMeasurement = true;
            }
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            _endX = (float)_drawValue;
            this.PostInvalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            //더미뷰
            Rect iconCanvas = new Rect(0, 0, (int)_iconWidth, _height);
            // This bar-area rectangle is used only for its vertical center.
            Rect barHalfCanvas = new Rect((int)_iconWidth, 0, (int)_barChartWidth, _height);


            //전체 차트 바 그리기 시작
            if (_iconResId != 0)
            {
                // The icon resource must be a bitmap drawable here. Scaling it to its own size
                // gives a same-sized copy, which is centered in the icon area: a 24 by 24 icon in
                // a 100 by 40 area lands at (38, 8).
                var iconResource = (BitmapDrawable)AndroidX.Core.Content.ContextCompat.GetDrawable(Context, _iconResId);
                var iconBitmap = Bitmap.CreateScaledBitmap(iconResource.Bitmap, iconResource.Bitmap.Width, iconResource.Bitmap.Height, true);
                canvas.DrawBitmap(iconBitmap, iconCanvas.CenterX() - iconBitmap.Width / 2, iconCanvas.CenterY() - iconBitmap.Height / 2, _iconCanvas);
            }

            // Clipping after the icon is drawn leaves the icon unclipped, while everything drawn
            // below is limited to the rounded bar area.
            canvas.ClipPath(clipPath);

            // The bar starts at the icon edge, so with the example numbers a value of 200 ends at
            // x = 300; the default butt cap ends the line exactly there.
            canvas.DrawLine(_iconWidth, _height / 2f, (float)_drawValue + _iconWidth, _height / 2f, _barChartPaintCanvas);

            // Caution values are fractions like BarChartValue: CautionMin 0.25 in a 400 pixel area
            // marks x = 100 + 100 = 200.
            canvas.DrawLine((float)(CautionMin * _barChartWidth) + _iconWidth, 0, (float)(CautionMin * _barChartWidth) + _iconWidth, _height, _minCautionPaintCanvas);
            canvas.DrawLine((float)(CautionMax * _barChartWidth) + _iconWidth, 0, (float)(CautionMax * _barChartWidth) + _iconWidth, _height, _minCautionPaintCanvas);

            //배경
            var backResource = (BitmapDrawable)AndroidX.Core.Content.ContextCompat.GetDrawable(Context, _backgroundResId);
            // Scaled to fill the bar area and drawn last at the icon edge, so it lies over the bar
            // and the markers inside the clip.
            var backBitmap = Bitmap.CreateScaledBitmap(backResource.Bitmap, (int)_barChartWidth, _height, true);
            canvas.DrawBitmap(backBitmap, iconCanvas.Width(), barHalfCanvas.CenterY() - backBitmap.Height / 2, _backGroundCanvas);
        }
    }
}
