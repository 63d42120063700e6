/*
 * Hosts live time-series lines on a SciChart surface that has a date X axis and left and right
 * numeric Y axes. Every constructor runs InitDiagramLayout, which builds the axes, fonts,
 * modifiers and tap gestures. The Y axes join the chart only when LeftAxis or RightAxis is
 * assigned. Assigning DataSeries builds one line and one DataSerieSource per DataSerie, and each
 * source appends incoming points to its line's XyDataSeries. UpdateData is the single switch
 * passed to every source, and Dispose turns it off. Touch events go to the registered gesture
 * detectors first, then to SciChart's own handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model.Diagram;
using selmelia.Droid.Activities;
using selmelia.Droid.Extensions;
using selmelia.Droid.GestureListeners;
using Java.Lang;
using MvvmCross;
using MvvmCross.Platforms.Android;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Modifiers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.RenderableSeries.Data;
using SciChart.Charting.Visuals.RenderableSeries.PaletteProviders;
using SciChart.Charting.ViewportManagers;
using SciChart.Core.Framework;
using SciChart.Core.Model;
using SciChart.Data.Model;
using SciChart.Drawing.Canvas;
using SciChart.Drawing.Common;
using Orientation = Android.Content.Res.Orientation;
using DoubleRange = SciChart.Data.Model.DoubleRange;

namespace selmelia.Droid
{
    [Register("selmelia.Droid.DiagramLayout")]
    public class DiagramLayout
        : SciChartSurface,
            View.IOnTouchListener
    {
        #region Fields

        private YAxis _leftAxis;
        private YAxis _rightAxis;
        private string _xAxisTitle;
        /// <summary>
        /// Java-boxed copy of the FIFO capacity, handed to each XyDataSeries when it is created.
        /// </summary>
        private Integer _fifoCapacity;
        private int _intFifoCapacity;

        private NumericAxis _yAxisLeft;
        private NumericAxis _yAxisRight;
        private DateAxis _xAxis;

        /// <summary>
        /// One source per line on the chart, rebuilt and disposed whenever DataSeries is replaced.
        /// </summary>
        private List<DataSerieSource> _dataSerieSources = new List<DataSerieSource>();
        private List<DataSerie> _dataSeries;

        private bool _updateData;

        private readonly float _scale = Application.Context.Resources.DisplayMetrics.Density;

        /// <summary>
        /// Checked in order by DispatchTouchEvent; the first one that handles an event consumes it.
        /// </summary>
        private List<GestureDetector> listGestureDetectors = new List<GestureDetector>();

        private FontStyle _portraitFontStyle, _landscapeFontStyle;
        private TapGestureListener tapDiagramm;
        private TimespanViewportManager _viewportManager;

        #endregion Fields

        /// <summary>
        /// Turning UpdateData off first stops every source from writing before the surface is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UpdateData = false;
            base.Dispose(disposing);
        }

        public YAxis LeftAxis
        {
            get { return _leftAxis; }
            // Each assignment adds _yAxisLeft to YAxes again, and the visible range starts at the
            // configured limit.
            set
            {
                if (value == null)
                    return;

                _leftAxis = value;
                SetAxis(_yAxisLeft, _leftAxis);
                YAxes.Add(_yAxisLeft);

                _yAxisLeft.VisibleRange = new DoubleRange(_leftAxis.AxisVisibleRangeLimit.Min,
                                                          _leftAxis.AxisVisibleRangeLimit.Max);
            }
        }

        public YAxis RightAxis
        {
            get { return _rightAxis; }
            // Mirrors LeftAxis for the right-hand axis; the range limits are read without a null
            // check here.
            set
            {
                if (value == null)
                    return;

                _rightAxis = value;
                SetAxis(_yAxisRight, _rightAxis);
                YAxes.Add(_yAxisRight);

                _yAxisRight.VisibleRange = new DoubleRange(_rightAxis.AxisVisibleRangeLimit.Min,
                                                           _rightAxis.AxisVisibleRangeLimit.Max);
            }
        }

        public string XAxisTitle
        {
            get { return _xAxisTitle; }
            set
            {
                if (value == null)
                    return;

                _xAxisTitle = value;
                _xAxis.AxisTitle = value;
            }
        }

        public int FifoCapacity
        {
            get { return _intFifoCapacity; }
            // Zero is ignored. Set this before DataSeries, because the capacity is only read when
            // each XyDataSeries is created.
            set
            {
                if (value == 0)
                    return;
                _intFifoCapacity = value;
                _fifoCapacity = Integer.ValueOf(value);
            }
        }


        public List<DataSerie> DataSeries
        {
            get { return _dataSeries; }
            // Only a different list instance triggers a rebuild. Old lines and sources are
            // dropped, then one line and one source are made per DataSerie. Each new source gets
            // the surface's current UpdateData value.
            set
            {
                if (Equals(_dataSeries, value))
                    return;
                _dataSeries = value;

                RenderableSeries.Clear();
                _dataSerieSources.ForEach(s => s.Dispose());
                _dataSerieSources.Clear();
                if (_dataSeries == null)
                    return;

                foreach (var dataSerie in _dataSeries)
                {
                    BaseRenderableSeries renderableSeries = CreateRenderableSeries(dataSerie);
                    // The cast holds because CreateRenderableSeries always attaches an
                    // XyDataSeries<DateTime, double>.
                    DataSerieSource dataSerieSource =
                        new DataSerieSource(dataSerie, (XyDataSeries<DateTime, double>)renderableSeries.DataSeries, LayoutWaitingModel, this);
                    _dataSerieSources.Add(dataSerieSource);
                    RenderableSeries.Add(renderableSeries);
                }

                _dataSerieSources.ForEach(s => s.UpdateData = UpdateData);
            }
        }

        public bool UpdateData
        {
            get { return _updateData; }
            // The value is stored and also pushed to every existing source, so sources created
            // later pick it up in the DataSeries setter.
            set
            {
                _updateData = value;
                _dataSerieSources.ForEach(s => s.UpdateData = value);
            }
        }
        /// <summary>
        /// Sets the listener's enabled state and view, then registers its detector so
        /// DispatchTouchEvent feeds it events.
        /// </summary>
        protected void AddGestureListenerFor(View view, BaseGestureListener listener, bool isEnabled = true)
        {
            if (isEnabled)
                listener.Enable();
            else
                listener.Disable();

            listener.View = view;
            listGestureDetectors.Add(listener.GestureDetector);
        }
        public DiagramLayout(Context c)
            : base(c)
        {
            InitDiagramLayout();
        }

        /// <summary>
        /// Used when inflating from XML; like the other constructors, it calls InitDiagramLayout
        /// to set up axes, modifiers and gestures.
        /// </summary>
        public DiagramLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InitDiagramLayout();
        }

        public DiagramLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            InitDiagramLayout();
        }

        /// <summary>
        /// Reapplies title fonts and height whenever the device configuration changes.
        /// </summary>
        protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            HandleConfigChange(newConfig.Orientation);
        }

        /// <summary>
        /// Builds a line in the DataSerie's colour on the DataSerie's Y axis. Unsorted points are
        /// accepted, and the current FIFO capacity is applied.
        /// </summary>
        private BaseRenderableSeries CreateRenderableSeries(DataSerie dataSerie)
        {
            var fastLineRenderableSeries = new FastLineRenderableSeries();
            var strokeThickness = MainView.IsTablet ? 5f : 5f;

            fastLineRenderableSeries.StrokeStyle = new SolidPenStyle(dataSerie.Color.ToColor(), strokeThickness);
            fastLineRenderableSeries.YAxisId = dataSerie.YAxisId;
            var dataSeries = new XyDataSeries<DateTime, double> { SeriesName = dataSerie.Name, AcceptsUnsortedData = true, FifoCapacity = _fifoCapacity };
            fastLineRenderableSeries.DataSeries = dataSeries;
            return fastLineRenderableSeries;
        }

        /// <summary>
        /// The branch follows Resources.Configuration.Orientation. Width always takes the full
        /// display width in pixels, and height comes from MainView's landscape or portrait size. If
        /// the view has no LayoutParameters yet, a RelativeLayout.LayoutParams is created first.
        /// </summary>
        private void HandleConfigChange(Orientation orientation)
        {
            var windowManager = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            DisplayMetrics displayMetrics = new DisplayMetrics();
            windowManager.DefaultDisplay.GetMetrics(displayMetrics);

            if (Resources.Configuration.Orientation == Orientation.Landscape)
            {
                var height = displayMetrics.HeightPixels;
                var width = displayMetrics.WidthPixels;
                _yAxisLeft.TitleStyle = _landscapeFontStyle;
                _yAxisRight.TitleStyle = _landscapeFontStyle;
                _xAxis.TitleStyle = _landscapeFontStyle;
                if (LayoutParameters == null)
                    LayoutParameters = new RelativeLayout.LayoutParams(width, MainView.LandscapeSize.Item1);

                LayoutParameters.Height = MainView.LandscapeSize.Item1;
                LayoutParameters.Width = width;
            }
            else
            {
                var height = displayMetrics.HeightPixels;
                var width = displayMetrics.WidthPixels;

                if (LayoutParameters == null)
                    LayoutParameters = new RelativeLayout.LayoutParams(width, MainView.PortraitSize.Item1);

                LayoutParameters.Height = MainView.PortraitSize.Item1;
                LayoutParameters.Width = width;
                _yAxisLeft.TitleStyle = _portraitFontStyle;
                _yAxisRight.TitleStyle = _portraitFontStyle;
                _xAxis.TitleStyle = _portraitFontStyle;
            }
        }

        /// <summary>
        /// A null axis only sets Visibility to 1. Otherwise the chart axis gets the title (empty
        /// when none), the id used to match lines to it, and a copy of the range limit, or no limit
        /// at all.
        /// </summary>
        private static void SetAxis(NumericAxis chartAxis, YAxis axis)
        {
            if (axis == null)
            {
                chartAxis.Visibility = 1;
                return;
            }

            chartAxis.Visibility = 0;
            chartAxis.AxisTitle = axis.AxisTitle??"";
            chartAxis.AxisId = axis.AxisId;

            if (axis.AxisVisibleRangeLimit != null)
                chartAxis.VisibleRangeLimit = new DoubleRange { Max = axis.AxisVisibleRangeLimit.Max, Min = axis.AxisVisibleRangeLimit.Min };
            else
                chartAxis.VisibleRangeLimit = null;
        }

        /// <summary>
        /// The order of steps matters. The font styles and all three axes must exist before
        /// HandleConfigChange assigns their TitleStyle. The Y axes are not added here; the LeftAxis
        /// and RightAxis setters add them.
        /// </summary>
        public void InitDiagramLayout()
        {
            // Sets the chart theme by resource id.
            Theme = 2131820861;
            LayoutWaitingModel = new WaitingJustText(Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);

            RenderSurface = new RenderSurface(Context);

            // Clears whatever the base surface was created with, so only the axes, lines and
            // modifiers added here remain.
            XAxes.Clear();
            RenderableSeries.Clear();
            YAxes.Clear();

            // The viewport manager is kept in a field so that the tap handlers can switch its
            // AutoRange flag.
            _viewportManager = new TimespanViewportManager(TimeSpan.FromMinutes(2));
            ViewportManager = _viewportManager;
            ChartModifiers.Clear();

            if (!MainView.IsTablet)
            {
                _portraitFontStyle = new FontStyle(Context, Typeface.Default, 6.ToPx(), Color.White, ComplexUnitType.Dip);
                _landscapeFontStyle = new FontStyle(Context, Typeface.Default, 5.ToPx(), Color.White, ComplexUnitType.Dip);
            }
            else
            {
                // Tablet sizes go through GetDp, so on a density of 2, the value 15 becomes 30.5.
                _portraitFontStyle = new FontStyle(Context, Typeface.Default, GetDp(15), Color.White, ComplexUnitType.Dip);
                _landscapeFontStyle = new FontStyle(Context, Typeface.Default, GetDp(12), Color.White, ComplexUnitType.Dip);
            }

            // The initial window runs from 30 seconds before to 15 seconds after the current local
            // time. This matches the local times that DataSerieSource appends.
            _xAxis = new DateAxis(Context)
            {
                AxisAlignment = AxisAlignment.Bottom,
                VisibleRange =
                    new DateRange(DateTime.UtcNow.ToLocalTime().Add(TimeSpan.FromSeconds(30).Negate()),
                    DateTime.UtcNow.ToLocalTime().Add(TimeSpan.FromSeconds(15))),

                DrawMajorTicks = true,
                DrawMinorTicks = false,
                DrawMajorGridLines = false,
                DrawMinorGridLines = false,
                TextFormatting = "HH:mm:ss",
                CursorTextFormatting = "HH:mm:ss"
            };

            _yAxisRight = new NumericAxis(Context)
            {
                DrawMajorGridLines = true,
                AxisAlignment = AxisAlignment.Right,
                DrawMinorTicks = false,
                DrawMinorGridLines = false,
            };

            _yAxisLeft = new NumericAxis(Context)
            {
                AxisAlignment = AxisAlignment.Left,
                DrawMajorTicks = true,
                DrawMinorTicks = false,
                DrawMajorGridLines = true,
                DrawMinorGridLines = false,
                AxisTitleOrientation = AxisTitleOrientation.VerticalFlipped
            };
            
            HandleConfigChange(Resources.Configuration.Orientation);


            XAxes.Add(_xAxis);

            // Adds the modifier group; see Modifiers.
            Modifiers();

            tapDiagramm = new TapGestureListener(
                Context,
                DiagramTapped,
                DiagrammDoubleTapped);

            AddGestureListenerFor(this, tapDiagramm);

            // Resets the Y ranges only for axes whose range limits are already known.
            ZoomOut();
        }

        /// <summary>
        /// A single tap turns the viewport manager's AutoRange flag off.
        /// </summary>
        private void DiagramTapped(MotionEvent obj)
        {
            _viewportManager.AutoRange = false;
        }

        /// <summary>
        /// A double tap turns AutoRange back on and restores both Y axes to their full limits.
        /// </summary>
        private void DiagrammDoubleTapped(MotionEvent obj)
        {
            _viewportManager.AutoRange = true;

            ZoomOut();
        }

        /// <summary>
        /// An event that any registered detector handles never reaches the base class or the chart
        /// modifiers.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            foreach (var listGestureDetector in listGestureDetectors)
            {
                var gd = listGestureDetector.OnTouchEvent(e);
                if (gd == true)
                {
                    return true;
                }
            }

            return base.DispatchTouchEvent(e);
        }

        /// <summary>
        /// Each Y axis that has a range limit gets a visible range equal to that limit; other axes
        /// keep their current range.
        /// </summary>
        private void ZoomOut()
        {
            if (_leftAxis?.AxisVisibleRangeLimit != null)
            {
                _yAxisLeft.VisibleRange = new DoubleRange
                {
                    Min = _leftAxis.AxisVisibleRangeLimit.Min,
                    Max = _leftAxis.AxisVisibleRangeLimit.Max
                };
            }
            if (_rightAxis?.AxisVisibleRangeLimit != null)
            {
                _yAxisRight.VisibleRange = new DoubleRange
                {
                    Min = _rightAxis.AxisVisibleRangeLimit.Min,
                    Max = _rightAxis.AxisVisibleRangeLimit.Max
                };
            }
        }

        /// <summary>
        /// Converts dp to pixels with the display density, adding 0.5 to round. For example, 12 at
        /// a density of 3 gives 36.5.
        /// </summary>
        private float GetDp(float input)
        {
            return input * _scale + 0.5f;
        }
        /// <summary>
        /// Waiting indicator shared with every DataSerieSource; created in InitDiagramLayout from
        /// the current top activity.
        /// </summary>
        public WaitingJustText LayoutWaitingModel;

        /// <summary>
        /// Groups pinch zoom, zoom extents, zoom pan and a legend. Each zoom modifier is set to
        /// receive events already handled by others, so the gestures can work together. The legend
        /// sits horizontally along the bottom with 10-unit margins and checkboxes.
        /// </summary>
        public void Modifiers()
        {
            var pinchZoomModifier = new PinchZoomModifier();
            pinchZoomModifier.SetReceiveHandledEvents(true);

            var zoomPanModifier = new ZoomPanModifier();
            zoomPanModifier.SetReceiveHandledEvents(true);

            var zoomExtents = new ZoomExtentsModifier();
            zoomExtents.SetReceiveHandledEvents(true);

            var legendModifier = new LegendModifier(Context);
            legendModifier.SetLegendPosition(Android.Views.GravityFlags.Bottom | Android.Views.GravityFlags.Fill, 10, 10, 10, 10);
            legendModifier.SetOrientation(SciChart.Core.Framework.Orientation.Horizontal);
            legendModifier.SetShowCheckboxes(true);

            var modifierGroup =
                new ModifierGroup(pinchZoomModifier, zoomExtents, zoomPanModifier, legendModifier);
            ChartModifiers.Add(modifierGroup);
        }

        /// <summary>
        /// Stores a time span and exposes an AutoRange flag, which starts true and is changed by
        /// the tap handlers.
        /// </summary>
        class TimespanViewportManager : DefaultViewportManager
        {
            private readonly TimeSpan _autoRangeTimeSpan;
            public bool AutoRange { get; set; } = true;

            public TimespanViewportManager(TimeSpan autoRangeTimeSpan)
            {
                _autoRangeTimeSpan = autoRangeTimeSpan;
            }

            protected override void OnApplyAutoRange(IAxis axis)
            {
                base.OnApplyAutoRange(axis);
            }

            protected override void OnUpdateYAxis(IAxis yAxis)
            {
                base.OnUpdateYAxis(yAxis);
            }
        }

        /// <summary>
        /// Colours each drawn point by its Y value against thresholds given at construction.
        /// </summary>
        class PalletteProvider : PaletteProviderBase<FastLineRenderableSeries>, IPointMarkerPaletteProvider
        {
            public IntegerValues PointMarkerColors => _pointMarkerColors;
            private readonly IntegerValues _pointMarkerColors = new IntegerValues();
            private IntegerValues Colors = new IntegerValues();

            private float _thresholdMin;
            private float _thresholdMax;

            private readonly IRenderableSeries _renderableSeries;
            private int _color;

            public PalletteProvider(IRenderableSeries renderableSeries, int color, float thresholdMin, float thresholdMax)
            {
                _color = color;
                _thresholdMax = thresholdMax;
                _thresholdMin = thresholdMin;
                _renderableSeries = renderableSeries;
            }

            /// <summary>
            /// Points strictly inside (min, max) get the configured colour, and all other points
            /// get blue. For example, with thresholds 0 and 10, a value of 5 gets the colour, while
            /// 10 or -1 gets blue. Both arrays are resized or refilled to the current render pass's
            /// point count.
            /// </summary>
            public override void Update()
            {
                int pointsCount = _renderableSeries.CurrentRenderPassData.PointsCount();


                _pointMarkerColors.Clear();
                for (int i = 0; i < pointsCount; i++)
                {
                    _pointMarkerColors.Add((int)(0xFFFFFF00 | i % 0xFF));
                }

                var data = (XyRenderPassData)RenderableSeries.CurrentRenderPassData;

                var dataSeries = data.YValues;

                var count = data.PointsCount();
                Colors.SetSize(count);

                var arr = Colors.GetItemsArray();
                var valuesArr = dataSeries.GetItemsArray();

                for (int i = 0; i < count; i++)
                {
                    var value = valuesArr[i];

                    if (value > _thresholdMin && value < _thresholdMax)
                    {
                        arr[i] = _color;
                    }
                    else
                    {
                        arr[i] = (int)Android.Graphics.Color.Blue;
                    }
                }
            }
        }

        /// <summary>
        /// Connects the timed base source to one chart XyDataSeries. The base class asks it for the
        /// newest time and calls it to append or remove points.
        /// </summary>
        class DataSerieSource : TimedDataSerieSource
        {
            private readonly XyDataSeries<DateTime, double> _chartDataSerie;
            public WaitingJustText _waiting;
            private SciChartSurface _surface;

            public DataSerieSource(DataSerie dataSerie, XyDataSeries<DateTime, double> chartDataSerie, WaitingJustText waiting, SciChartSurface surface) : base(dataSerie)
            {
                _chartDataSerie = chartDataSerie;
                _waiting = waiting;
                // The waiting indicator starts hidden when each source is created.
                _waiting.Hidden = true;
                _surface = surface;
            }

            /// <summary>
            /// Returns the newest X value converted back to UTC, or null while the series is empty.
            /// </summary>
            protected override DateTime? GetLastTimeUpdated()
            {
                var time = _chartDataSerie.XMax as Java.Util.Date;
                if (_chartDataSerie.Count > 0)
                {
                    return time.ToUtcDateTime();
                }

                return null;
            }

            /// <summary>
            /// Entry times are converted to local time before appending, which matches the local
            /// times on the X axis. For a batch over 100 entries, the waiting indicator is shown
            /// during the append. In every path it ends hidden.
            /// </summary>
            protected override void AddEntriesToDataSeries(List<DiagramValueEntry> entries)
            {
                if (entries.Count > 100)
                {
                    _waiting.Hidden = false;
                    _chartDataSerie.Append(entries.Select(e => e.Time.ToLocalTime()), entries.Select(e => e.Value));
                    if (!_waiting.Hidden)
                    {
                        _waiting.Hidden = true;
                    }
                }
                else
                {
                    _chartDataSerie.Append(entries.Select(e => e.Time.ToLocalTime()), entries.Select(e => e.Value));
                }

                if (!_waiting.Hidden)
                    _waiting.Hidden = true;
            }

            /// <summary>
            /// Removes the point at the last index, Count - 1.
            /// </summary>
            protected override void RemoveLastEntryFromDataSeries()
            {
                _chartDataSerie.RemoveAt(_chartDataSerie.Count - 1);
            }
        }

        #region IOnTouchListener

        /// <summary>
        /// Returns false, so this listener never consumes a touch; gestures go through
        /// DispatchTouchEvent instead.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }

        #endregion
    }
}
