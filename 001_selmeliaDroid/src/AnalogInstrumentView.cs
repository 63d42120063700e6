/*
 * Draws a round analog gauge as a custom Android view. It layers a background and a border bitmap,
 * then a caution ring whose alpha can pulse, red and blue caution arcs, small and big ticks with
 * number labels, an icon with a unit label, and a rotated needle under a cover bitmap. Callers set
 * the bitmap resource ids, texts, arc angles and Ticks, and OnDraw reads all of them on every
 * redraw. Setting NeedleAngle invalidates the view. Setting Caution to true starts a background
 * loop that changes the ring's alpha every 100 ms until Caution is cleared.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using selmelia.Core.Model.Instruments;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace selmelia.Droid
{
    public class AnalogInstrumentView : View
    {
        /// <summary>
        /// Side of the square gauge in pixels. Only the three-argument constructor sets this and
        /// _percentOfMax.
        /// </summary>
        private readonly int _size;
        /// <summary>
        /// Divisor used with integer math to scale the icon and the needle cover by _size /
        /// _percentOfMax. For example, a 50 px icon with size 400 and percentOfMax 500 becomes
        /// 50*400/500 = 40 px.
        /// </summary>
        private readonly int _percentOfMax;
        /// <summary>
        /// Fill colour of the caution ring. Only its alpha changes after Initialize, and alpha 0
        /// hides the ring.
        /// </summary>
        private Color _cautionColor;
        private int _backgroundBitmapId;
        public int BackgroundBitmapId
        {
            get => _backgroundBitmapId;
            set => _backgroundBitmapId = value;
        }
        private int _borderBitmapId;
        public int BorderBitmapId
        {
            get => _borderBitmapId;
            set => _borderBitmapId = value;
        }
        private int _needleBitmapId;
        public int NeedleBitmapId
        {
            get => _needleBitmapId;
            set => _needleBitmapId = value;
        }
        private int _needleCoverBitmapId;
        public int NeedleCoverBitmapId
        {
            get => _needleCoverBitmapId;
            set => _needleCoverBitmapId = value;
        }
        private string _unitInstrumentText;
        public string UnitInstrumentText
        {
            get => _unitInstrumentText;
            set => _unitInstrumentText = value;
        }
        private int _iconBitmapId;
        public int IconBitmapId
        {
            get => _iconBitmapId;
            set => _iconBitmapId = value;
        }
        /// <summary>
        /// Red arc start angle, in degrees as Canvas.DrawArc reads them: 0 is at three o'clock and
        /// angles increase clockwise. The arc sweeps from here to AngleCautionMaxEnd.
        /// </summary>
        private float _angleCautionMaxStart;
        public float AngleCautionMaxStart
        {
            get => _angleCautionMaxStart;
            set => _angleCautionMaxStart = value;
        }
        private int _angleCautionMaxEnd;
        public int AngleCautionMaxEnd
        {
            get => _angleCautionMaxEnd;
            set => _angleCautionMaxEnd = value;
        }
        /// <summary>
        /// Blue arc start angle. The arc sweeps from here to AngleCautionMinEnd.
        /// </summary>
        private int _angleCautionMinStart;
        public int AngleCautionMinStart
        {
            get => _angleCautionMinStart;
            set => _angleCautionMinStart = value;
        }
        private float _angleCautionMinEnd;
        public float AngleCautionMinEnd
        {
            get => _angleCautionMinEnd;
            set => _angleCautionMinEnd = value;
        }
        /// <summary>
        /// OnDraw draws a short line for each SmallTickViewModel, and a long line plus a label for
        /// each BigTickViewModel. It skips entries of any other type.
        /// </summary>
        private List<TickViewModel> _ticks;
        public List<TickViewModel> Ticks
        {
            get => _ticks;
            set => _ticks = value;
        }
        /// <summary>
        /// When true, OnDraw draws the big-tick labels larger and places them further toward the
        /// centre.
        /// </summary>
        private bool _useBigFont;
        public bool UseBigFont
        {
            get => _useBigFont;
            set => _useBigFont = value;
        }
        private bool _caution;
        private float _needleAngle;
        public float NeedleAngle
        {
            get => _needleAngle;
            set
            {
                _needleAngle = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Each set to true starts another CautionAnimation loop. Setting false hides the ring at
        /// once. Neither path calls Invalidate, so the ring changes on the next redraw.
        /// </summary>
        public bool Caution
        {
            get => _caution;
            set
            {
                _caution = value;
                if (_caution)
                    new Task(CautionAnimation).Start();
                else
                    _cautionColor.A = 0;
            }
        }

        public AnalogInstrumentView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public AnalogInstrumentView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public AnalogInstrumentView(Context context, int size, int percentOfMax) : base(context, null)
        {
            _size = size;
            _percentOfMax = percentOfMax;
            Initialize();
        }

        /// <summary>
        /// Starts with the caution ring red but fully transparent.
        /// </summary>
        private void Initialize()
        {
            _cautionColor = Color.Red;
            _cautionColor.A = 0;
        }
        private async void CautionAnimation()
        {
            int i = 0;
            while (_caution)
            {
                await Task.Delay(100);
                // Alpha is 60*(sin(i*pi/10)+1), which runs from 0 to 120 over a 20-step (2 s)
                // cycle. At i=5 it is 120 and at i=15 it is 0, so it always fits a byte.
                _cautionColor.A = byte.Parse(((int)(60 * (System.Math.Sin(i * System.Math.PI / 10) + 1))).ToString());
                i++;
            }
            // Runs once _caution is false, so the ring ends up hidden.
            _cautionColor.A = 0;
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The gauge square is _size wide, centred horizontally and anchored at the top of the
            // canvas. Its centre is therefore (canvas.Width/2, _size/2).
            Rect rectangle = new Rect((canvas.Width - _size) / 2, 0, (canvas.Width + _size) / 2, _size);
            Paint paint = new Paint();
            //fundal
            Bitmap bitmap = ((Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Context, _backgroundBitmapId)).Bitmap;
            canvas.DrawBitmap(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), rectangle, null);
            //border
            bitmap = ((Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Context, _borderBitmapId)).Bitmap;
            canvas.DrawBitmap(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), rectangle, null);
            //inner circle
            paint.SetStyle(Paint.Style.Stroke);
            paint.Color = _cautionColor;
            // The ring has radius 0.47*size and stroke 0.06*size. With size 400 that is radius 188
            // and stroke 24, so the ring spans 176 to 200 px from the centre and its outer edge
            // touches the square.
            float radius = 0.94f * _size / 2;
            paint.StrokeWidth = 0.12f * _size / 2;
            canvas.DrawCircle(rectangle.CenterX(), rectangle.CenterY(), radius, paint);
            //setup
            paint.AntiAlias = true;
            paint.SetStyle(Paint.Style.Fill);
            paint.Color = Color.White;
            paint.StrokeWidth = 1;
            paint.TextSize = _size / 20;
            paint.TextAlign = Paint.Align.Center;
            //Iconite
            Bitmap icon = ((Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Context, _iconBitmapId)).Bitmap;
            icon = Bitmap.CreateScaledBitmap(icon, icon.Width * _size / _percentOfMax, icon.Height * _size / _percentOfMax, true);
            // Because Top is 0, CenterY is size/2. The icon's top therefore sits at 0.72*size, and
            // the unit text baseline at 0.7*size sits just above it.
            canvas.DrawBitmap(icon, rectangle.CenterX() - icon.Width / 2, rectangle.CenterY() * 1.44f, paint);
            //unit
            canvas.DrawText(_unitInstrumentText, rectangle.CenterX(), rectangle.CenterY() * 1.4f, paint);

            // Shared radius of 0.42*size used for the ticks, the labels and the needle length.
            radius = 0.84f * _size / 2;
            //Cautiuni
            paint.StrokeWidth = (float)(radius * 0.085);
            paint.SetStyle(Paint.Style.Stroke);
            // Insetting 0.075*size on each side gives the arcs a radius of 0.425*size, close to
            // the tick circle.
            RectF cautionRectangle = new RectF(rectangle.Left + (_size * 0.075f), rectangle.Top + (_size * 0.075f),
                                               rectangle.Right - (_size * 0.075f), rectangle.Bottom - (_size * 0.075f));
            //rosu
            paint.Color = new Color(223, 1, 1);
            // The float and int angles are compared after truncation, so an arc is drawn only when
            // its start and end differ by whole degrees. A negative sweep draws counterclockwise.
            if ((int)_angleCautionMaxStart != _angleCautionMaxEnd)
            {
                canvas.DrawArc(cautionRectangle, _angleCautionMaxStart, (_angleCautionMaxEnd - _angleCautionMaxStart),
                    false, paint);
            }
            //albastru
            paint.Color = new Color(0, 191, 255);
            if (_angleCautionMinStart != (int)_angleCautionMinEnd)
            {
                canvas.DrawArc(cautionRectangle, _angleCautionMinStart,
                    (_angleCautionMinEnd - _angleCautionMinStart), false, paint);
            }
            //ticks
            List<TickViewModel> bigTicks = _ticks.Where(x => x is BigTickViewModel).ToList();
            IEnumerable<TickViewModel> smallTicks = _ticks.Where(x => x is SmallTickViewModel);

            // Small ticks run from 0.95r to 1.05r, and big ticks from 0.9r to 1.05r. Cos gives x
            // and sin gives y, so Angle_Rad 0 points right and angles increase clockwise, matching
            // the arcs.
            double endEdge = radius * 1.05;
            float startEdge = radius * 0.95f;
            paint.Color = Color.White;
            paint.StrokeWidth = _size * 0.005f;
            //a
            foreach (TickViewModel t in smallTicks)
            {
                float startX = (float)(rectangle.CenterX() + endEdge * System.Math.Cos(t.Angle_Rad));
                float startY = (float)(rectangle.CenterY() + endEdge * System.Math.Sin(t.Angle_Rad));
                float endX = (float)(rectangle.CenterX() + startEdge * System.Math.Cos(t.Angle_Rad));
                float endY = (float)(rectangle.CenterY() + startEdge * System.Math.Sin(t.Angle_Rad));
                canvas.DrawLine(startX, startY, endX, endY, paint);
            }

            //b
            paint.StrokeWidth = _size * 0.01f;
            startEdge = radius * 0.9f;
            paint.TextSize = _size * (_useBigFont ? 0.08f : 0.06f);
            foreach (TickViewModel t in bigTicks)
            {
                float startX = (float)(rectangle.CenterX() + endEdge * System.Math.Cos(t.Angle_Rad));
                float startY = (float)(rectangle.CenterY() + endEdge * System.Math.Sin(t.Angle_Rad));
                float endX = (float)(rectangle.CenterX() + startEdge * System.Math.Cos(t.Angle_Rad));
                float endY = (float)(rectangle.CenterY() + startEdge * System.Math.Sin(t.Angle_Rad));
                canvas.DrawLine(startX, startY, endX, endY, paint);
            }
            //c
            paint.StrokeWidth = 1;
            paint.SetStyle(Paint.Style.Fill);
            paint.TextAlign = Paint.Align.Center;
            // The cast holds because bigTicks was filtered to BigTickViewModel.
            foreach (BigTickViewModel t in bigTicks)
            {
                // Each label is centred at 0.77r from the centre, or 0.74r with the big font. The
                // y position is shifted down by half the text size so the text sits roughly
                // centred on that point.
                canvas.DrawText(t.NumberAsString, (float)(System.Math.Cos(t.Angle_Rad) *
                     (radius - radius * (_useBigFont ? 0.26f : 0.23f)) + rectangle.CenterX()),
                    (float)(System.Math.Sin(t.Angle_Rad) * (radius -
                     radius * (_useBigFont ? 0.26f : 0.23f)) + rectangle.CenterY() + paint.TextSize / 2), paint);
            }

            //Needle
            Bitmap needleBitmap = ((Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Context, _needleBitmapId))
                                    .Bitmap;
            // The needle is scaled so its height equals radius, keeping the bitmap's aspect ratio.
            needleBitmap = Bitmap.CreateScaledBitmap(needleBitmap, (int)(needleBitmap.Width * radius / needleBitmap.Height),
                                (int)radius, true);
            Matrix matrix1 = new Matrix();
            Point upper = new Point(rectangle.CenterX(), rectangle.CenterY());
            Point lower = new Point();
            // Adding 90 converts NeedleAngle to a clockwise-from-up angle, which is what the
            // sin/cos pair below uses. NeedleAngle 0 gives angle1 90, so the tip point is (cx+r,
            // cy), pointing right like tick angle 0.
            float angle1 = _needleAngle + 90;
            //Calculeaza noul punct (Finalul Indicatorului)
            lower.Set((int)(upper.X + radius * System.Math.Sin(angle1 * System.Math.PI / 180)),
                      (int)(upper.Y - radius * System.Math.Cos(angle1 * System.Math.PI / 180)));
            // The needle is first centred on the tip point and rotated there. It is then moved r/2
            // back toward the centre, so its midpoint lands halfway along the radius and it spans
            // from the centre to the tip.
            matrix1.PostTranslate(lower.X - needleBitmap.Width / 2f, lower.Y - needleBitmap.Height / 2f);
            matrix1.PostRotate(angle1, lower.X, lower.Y);
            matrix1.PostTranslate(-(float)(radius / 2 * System.Math.Sin((angle1) * System.Math.PI / 180)),
                                  (float)(radius / 2 * System.Math.Cos((angle1) * System.Math.PI / 180)));
            canvas.DrawBitmap(needleBitmap, matrix1, null);

            //Cover
            Bitmap coverBitmap = ((Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Context, _needleCoverBitmapId))
                                    .Bitmap;
            // The cover is scaled like the icon, centred on the gauge, and rotated with the needle
            // so it turns along with it.
            coverBitmap = Bitmap.CreateScaledBitmap(coverBitmap, coverBitmap.Width * _size / _percentOfMax,
                                coverBitmap.Height * _size / _percentOfMax, true);
            matrix1 = new Matrix();
            matrix1.PostTranslate(upper.X - coverBitmap.Width / 2f, upper.Y - coverBitmap.Height / 2f);
            matrix1.PostRotate(angle1, upper.X, upper.Y);
            canvas.DrawBitmap(coverBitmap, matrix1, null);
        }
    }
}
