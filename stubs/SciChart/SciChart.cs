// Stand-in for the commercial WPF charting library SciChart, which can't be had here. Compile only:
// WPF does not run on this machine, and the chart renderer is not rebuilt. It holds the types and
// members that 017's Chart.xaml, Chart.cs and ChartSensorValue.cs use; the data series keep their
// points, the surface draws nothing, and the export/print calls do nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Framework;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.RenderableSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.PointMarkers")]

namespace SciChart.Core
{
    public enum ExportType { Png, Jpeg, Bmp, Xps }
}

namespace SciChart.Core.Framework
{
    public interface IUpdateSuspender : IDisposable { }

    internal sealed class UpdateSuspender : IUpdateSuspender
    {
        public void Dispose() { }
    }
}

namespace SciChart.Data.Model
{
    public class DoubleRange
    {
        public DoubleRange(double min, double max) { Min = min; Max = max; }
        public double Min { get; set; }
        public double Max { get; set; }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    internal static class NamespaceHolder { }
}

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
        string SeriesName { get; set; }
        int Count { get; }
        IComparable XMin { get; }
        void Clear();
    }

    public interface IXyDataSeries<TX, TY> : IDataSeries where TX : IComparable where TY : IComparable
    {
        bool AcceptsUnsortedData { get; set; }
        int? FifoCapacity { get; set; }
        void Append(TX x, TY y);
        void Append(IEnumerable<TX> x, IEnumerable<TY> y);
        void Remove(TX x);
    }

    /// <summary>X/Y points of one line, kept in order of X unless unsorted data is accepted.</summary>
    public class XyDataSeries<TX, TY> : IXyDataSeries<TX, TY> where TX : IComparable where TY : IComparable
    {
        private readonly List<KeyValuePair<TX, TY>> _points = new List<KeyValuePair<TX, TY>>();

        public XyDataSeries() { }
        public XyDataSeries(int capacity) { _points.Capacity = capacity; }

        public string SeriesName { get; set; }
        public bool AcceptsUnsortedData { get; set; }
        public int? FifoCapacity { get; set; }
        public int Count => _points.Count;
        public IComparable XMin => _points.Count == 0 ? null : (IComparable)_points.Min(p => p.Key);

        /// <summary>
        /// Points are kept in arrival order and their X order is never checked. SciChart throws
        /// when X values arrive out of order while AcceptsUnsortedData is false.
        /// </summary>
        public void Append(TX x, TY y)
        {
            _points.Add(new KeyValuePair<TX, TY>(x, y));
            if (FifoCapacity.HasValue && _points.Count > FifoCapacity.Value)
            {
                _points.RemoveAt(0);
            }
        }

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            foreach (var p in x.Zip(y, (a, b) => new KeyValuePair<TX, TY>(a, b)).ToList())
            {
                Append(p.Key, p.Value);
            }
        }

        public void Remove(TX x) => _points.RemoveAll(p => p.Key.CompareTo(x) == 0);
        public void Clear() => _points.Clear();
    }
}

namespace SciChart.Charting.Visuals.Axes
{
    public enum AutoRange { Once, Always, Never }
    public enum AxisAlignment { Default, Left, Right, Top, Bottom }

    public interface IAxis
    {
        string Id { get; set; }
        AutoRange AutoRange { get; set; }
    }

    public abstract class AxisBase : Control, IAxis
    {
        public string Id { get; set; } = "DefaultAxisId";
        public AutoRange AutoRange { get; set; }
        public AxisAlignment AxisAlignment { get; set; }
        public string AxisTitle { get; set; }
        public SciChart.Data.Model.DoubleRange GrowBy { get; set; }
        public string TextFormatting { get; set; }
        public LabelProviders.LabelProviderBase LabelProvider { get; set; }
    }

    public class NumericAxis : AxisBase { }

    public class DateTimeAxis : AxisBase
    {
        public string SubDayTextFormatting { get; set; }
    }

    public class AxisCollection : ObservableCollection<IAxis> { }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public abstract class LabelProviderBase
    {
        public virtual string FormatLabel(IComparable dataValue) => dataValue?.ToString();
        public virtual string FormatCursorLabel(IComparable dataValue) => FormatLabel(dataValue);
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    public interface IPointMarker { }

    public abstract class BasePointMarker : FrameworkElement, IPointMarker
    {
        public Color Stroke { get; set; }
    }

    public class CrossPointMarker : BasePointMarker { }
    public class EllipsePointMarker : BasePointMarker { }
    public class SquarePointMarker : BasePointMarker { }
    public class TrianglePointMarker : BasePointMarker { }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        int StrokeThickness { get; set; }
    }

    public class FastLineRenderableSeries : FrameworkElement, IRenderableSeries
    {
        public static new readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(FastLineRenderableSeries), new PropertyMetadata(true));

        public Color Stroke { get; set; }
        public int StrokeThickness { get; set; } = 1;
        public IDataSeries DataSeries { get; set; }
        public string YAxisId { get; set; }
        public IPointMarker PointMarker { get; set; }
    }
}

namespace SciChart.Charting.ChartModifiers
{
    public enum ExecuteOn { MouseLeftButton, MouseMiddleButton, MouseRightButton, MouseDoubleClick, MouseMove }

    public abstract class ChartModifierBase : FrameworkElement
    {
        public ExecuteOn ExecuteOn { get; set; }
    }

    [ContentProperty("ChildModifiers")]
    public class ModifierGroup : ChartModifierBase
    {
        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();
    }

    public class RubberBandXyZoomModifier : ChartModifierBase { }
    public class ZoomPanModifier : ChartModifierBase { }
    public class MouseWheelZoomModifier : ChartModifierBase { }
    public class ZoomExtentsModifier : ChartModifierBase { }

    public class YAxisDragModifier : ChartModifierBase
    {
        public string AxisId { get; set; }
    }

    public class LegendModifier : ChartModifierBase
    {
        public static readonly DependencyProperty ShowLegendProperty =
            DependencyProperty.Register("ShowLegend", typeof(bool), typeof(LegendModifier), new PropertyMetadata(false));

        public bool ShowLegend
        {
            get => (bool)GetValue(ShowLegendProperty);
            set => SetValue(ShowLegendProperty, value);
        }
    }

    public class RolloverModifier : ChartModifierBase
    {
        public static readonly DependencyProperty TooltipTemplateProperty =
            DependencyProperty.RegisterAttached("TooltipTemplate", typeof(DataTemplate), typeof(RolloverModifier));
        public static readonly DependencyProperty TooltipContainerStyleProperty =
            DependencyProperty.RegisterAttached("TooltipContainerStyle", typeof(Style), typeof(RolloverModifier));

        public static void SetTooltipTemplate(DependencyObject element, DataTemplate value) => element.SetValue(TooltipTemplateProperty, value);
        public static DataTemplate GetTooltipTemplate(DependencyObject element) => (DataTemplate)element.GetValue(TooltipTemplateProperty);
        public static void SetTooltipContainerStyle(DependencyObject element, Style value) => element.SetValue(TooltipContainerStyleProperty, value);
        public static Style GetTooltipContainerStyle(DependencyObject element) => (Style)element.GetValue(TooltipContainerStyleProperty);
    }
}

namespace SciChart.Charting.Visuals
{
    public class SciChartSurface : Control, IDisposable
    {
        /// <summary>
        /// The key is ignored here, whereas SciChart checks the runtime license.
        /// </summary>
        public static void SetRuntimeLicenseKey(string key) { }

        public AxisCollection XAxes { get; } = new AxisCollection();
        public AxisCollection YAxes { get; } = new AxisCollection();
        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();
        public ChartModifierBase ChartModifier { get; set; }

        /// <summary>
        /// This event is never raised here. SciChart raises it after each render.
        /// </summary>
        public event EventHandler<EventArgs> Rendered;

        public void OnLoad() { }
        /// <summary>
        /// Does nothing here, whereas SciChart rescales the axes to fit the data.
        /// </summary>
        public void ZoomExtents() { }
        public void Print(string description) { }
        public void ExportToFile(string fileName, SciChart.Core.ExportType exportType, bool useXamlRenderer) { }
        public void ExportToFile(string fileName, SciChart.Core.ExportType exportType, bool useXamlRenderer, Size size) { }
        /// <summary>
        /// Always returns a 1×1 transparent bitmap, whereas SciChart renders the chart into the
        /// bitmap.
        /// </summary>
        public BitmapSource ExportToBitmapSource() => BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
        /// <summary>
        /// Disposing the returned object does nothing here. In SciChart, disposing it resumes
        /// updates and redraws the chart.
        /// </summary>
        public IUpdateSuspender SuspendUpdates() => new UpdateSuspender();
        public void Dispose() { }
    }
}
