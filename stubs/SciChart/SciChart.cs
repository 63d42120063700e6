// Stand-in for SciChart for Android (a chart renderer): surfaces, axes, series and modifiers hold their settings and data; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Modifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.RenderableSeries.Data;
using SciChart.Charting.ViewportManagers;
using SciChart.Core.Model;
using SciChart.Data.Model;
using SciChart.Drawing.Canvas;
using SciChart.Drawing.Common;

namespace SciChart.Core.Framework
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
}

namespace SciChart.Core.Model
{
    public class IntegerValues : Java.Lang.Object
    {
        int[] _items = new int[0];
        public int Size { get; private set; }
        public void Add(int value) { SetSize(Size + 1); _items[Size - 1] = value; }
        public void Clear() => Size = 0;
        public void SetSize(int size) { if (_items.Length < size) Array.Resize(ref _items, size); Size = size; }
        public int[] GetItemsArray() => _items;
    }
    public class DoubleValues : Java.Lang.Object
    {
        public double[] Items { get; set; } = new double[0];
        public double[] GetItemsArray() => Items;
    }
}

namespace SciChart.Data.Model
{
    public interface IRange : IJavaObject { }
    public class DoubleRange : Java.Lang.Object, IRange
    {
        public DoubleRange() { }
        public DoubleRange(double min, double max) { Min = min; Max = max; }
        public double Min { get; set; }
        public double Max { get; set; }
    }
    public class DateRange : Java.Lang.Object, IRange
    {
        public DateRange(DateTime min, DateTime max) { Min = min; Max = max; }
        public DateTime Min { get; set; }
        public DateTime Max { get; set; }
    }
}

namespace SciChart.Drawing.Common
{
    public abstract class PenStyle : Java.Lang.Object { }
    public class SolidPenStyle : PenStyle
    {
        public SolidPenStyle(int color, float thickness) { Color = color; Thickness = thickness; }
        public int Color { get; }
        public float Thickness { get; }
    }
    public class FontStyle : Java.Lang.Object
    {
        public FontStyle(Context context, Typeface typeface, float textSize, int textColor, ComplexUnitType unit) { Typeface = typeface; TextSize = textSize; TextColor = textColor; }
        public Typeface Typeface { get; }
        public float TextSize { get; }
        public int TextColor { get; }
    }
}

namespace SciChart.Drawing.Canvas
{
    public interface IRenderSurface : IJavaObject { }
    public class RenderSurface : View, IRenderSurface
    {
        public RenderSurface(Context context) : base(context) { }
    }
}

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries : IJavaObject { string SeriesName { get; set; } int Count { get; } }
    public class XyDataSeries<TX, TY> : Java.Lang.Object, IDataSeries where TX : IComparable where TY : IComparable
    {
        readonly List<TX> _x = new List<TX>();
        readonly List<TY> _y = new List<TY>();
        public string SeriesName { get; set; }
        public bool AcceptsUnsortedData { get; set; }
        public int Count => _x.Count;
        /// <summary>
        /// Null for an empty series and for every X type but DateTime, whereas SciChart gives the
        /// largest X of any type. A DateTime becomes a Java Date of its UTC milliseconds.
        /// </summary>
        public Java.Lang.Object XMax => _x.Count == 0 ? null : _x.Max() is DateTime d ? new Java.Util.Date(new DateTimeOffset(d.ToUniversalTime()).ToUnixTimeMilliseconds()) : null;
        /// <summary>
        /// Only stored: Append never drops the oldest points, as a SciChart FIFO series does once
        /// it holds this many.
        /// </summary>
        public Java.Lang.Integer FifoCapacity { get; set; }
        public void Append(TX x, TY y) { _x.Add(x); _y.Add(y); }
        public void Append(IEnumerable<TX> x, IEnumerable<TY> y) { _x.AddRange(x); _y.AddRange(y); }
        public void RemoveAt(int index) { _x.RemoveAt(index); _y.RemoveAt(index); }
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries.Data
{
    public interface IRenderPassData : IJavaObject { int PointsCount(); }
    public class XyRenderPassData : Java.Lang.Object, IRenderPassData
    {
        public DoubleValues YValues { get; } = new DoubleValues();
        /// <summary>
        /// Nothing here fills YValues, so this stays 0 unless a caller sets Items; SciChart fills
        /// this data on each render pass.
        /// </summary>
        public int PointsCount() => YValues.Items.Length;
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries : IJavaObject { IRenderPassData CurrentRenderPassData { get; } }
    public abstract class BaseRenderableSeries : Java.Lang.Object, IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }
        public string YAxisId { get; set; }
        public PenStyle StrokeStyle { get; set; }
        public IRenderPassData CurrentRenderPassData { get; } = new XyRenderPassData();
    }
    public class FastLineRenderableSeries : BaseRenderableSeries { }
}

namespace SciChart.Charting.Visuals.RenderableSeries.PaletteProviders
{
    public interface IPaletteProvider : IJavaObject { void Update(); }
    public interface IPointMarkerPaletteProvider : IPaletteProvider { IntegerValues PointMarkerColors { get; } }
    public abstract class PaletteProviderBase<T> : Java.Lang.Object, IPaletteProvider where T : IRenderableSeries
    {
        public T RenderableSeries { get; set; }
        /// <summary>
        /// Nothing in this stub calls Update, which SciChart calls while drawing the series.
        /// </summary>
        public abstract void Update();
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    public enum AxisAlignment { Auto = 0, Left = 1, Right = 2, Top = 3, Bottom = 4 }
    public enum AxisTitleOrientation { Auto = 0, Horizontal = 1, VerticalFlipped = 2 }
    public interface IAxis : IJavaObject { }
    public abstract class AxisBase : Java.Lang.Object, IAxis
    {
        protected AxisBase(Context context) { }
        public AxisAlignment AxisAlignment { get; set; }
        public AxisTitleOrientation AxisTitleOrientation { get; set; }
        public string AxisId { get; set; }
        public string AxisTitle { get; set; }
        public FontStyle TitleStyle { get; set; }
        public int Visibility { get; set; }
        public IRange VisibleRange { get; set; }
        public IRange VisibleRangeLimit { get; set; }
        public bool DrawMajorTicks { get; set; }
        public bool DrawMinorTicks { get; set; }
        public bool DrawMajorGridLines { get; set; }
        public bool DrawMinorGridLines { get; set; }
        public string TextFormatting { get; set; }
        public string CursorTextFormatting { get; set; }
    }
    public class NumericAxis : AxisBase { public NumericAxis(Context context) : base(context) { } }
    public class DateAxis : AxisBase { public DateAxis(Context context) : base(context) { } }
}

namespace SciChart.Charting.ViewportManagers
{
    public interface IViewportManager : IJavaObject { }
    public class DefaultViewportManager : Java.Lang.Object, IViewportManager
    {
        /// <summary>
        /// Neither hook is ever called here, whereas SciChart calls them while ranging axes during
        /// rendering.
        /// </summary>
        protected virtual void OnApplyAutoRange(IAxis axis) { }
        protected virtual void OnUpdateYAxis(IAxis yAxis) { }
    }
}

namespace SciChart.Charting.Modifiers
{
    public interface IChartModifier : IJavaObject { }
    public abstract class ChartModifierBase : Java.Lang.Object, IChartModifier
    {
        public bool IsEnabled { get; private set; } = true;
        public bool ReceiveHandledEvents { get; private set; }
        public void SetIsEnabled(bool isEnabled) => IsEnabled = isEnabled;
        public void SetReceiveHandledEvents(bool receiveHandledEvents) => ReceiveHandledEvents = receiveHandledEvents;
    }
    public abstract class GestureModifierBase : ChartModifierBase
    {
        public virtual void OnLongPress(MotionEvent e) { }
        public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
    }
    public class PinchZoomModifier : GestureModifierBase { }
    public class ZoomPanModifier : GestureModifierBase { }
    public class ZoomExtentsModifier : GestureModifierBase { }
    public class LegendModifier : ChartModifierBase
    {
        public LegendModifier(Context context) { }
        /// <summary>
        /// The legend settings are ignored here, where SciChart applies them to the legend it
        /// draws.
        /// </summary>
        public void SetLegendPosition(GravityFlags gravity, int marginLeft, int marginTop, int marginRight, int marginBottom) { }
        public void SetOrientation(SciChart.Core.Framework.Orientation orientation) { }
        public void SetShowCheckboxes(bool showCheckboxes) { }
    }
    public class ModifierGroup : ChartModifierBase
    {
        /// <summary>
        /// The child modifiers are dropped, so the group holds none, unlike SciChart's group, which
        /// keeps them and passes events to them.
        /// </summary>
        public ModifierGroup(params IChartModifier[] childModifiers) { }
    }
}

namespace SciChart.Charting.Visuals.Legend
{
    public class DefaultLegendItemsFactory : Java.Lang.Object
    {
        /// <summary>
        /// Returns an empty View, where SciChart builds a legend item view for the series.
        /// </summary>
        protected virtual View CreateLegendItemView(ViewGroup parent) => new View(parent?.Context);
    }
}

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Android.Widget.FrameLayout
    {
        public SciChartSurface(Context context) : base(context) { }
        public SciChartSurface(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SciChartSurface(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public int Theme { get; set; }
        public IRenderSurface RenderSurface { get; set; }
        public IViewportManager ViewportManager { get; set; }
        public IList<IAxis> XAxes { get; } = new List<IAxis>();
        public IList<IAxis> YAxes { get; } = new List<IAxis>();
        public IList<IRenderableSeries> RenderableSeries { get; } = new List<IRenderableSeries>();
        public IList<IChartModifier> ChartModifiers { get; } = new List<IChartModifier>();
    }
}
