/*
 * Builds a SciChart time-series chart for one sensor group and keeps it filled with measured
 * values. On load, each sensor gets one shared data series and two line series. One line series is
 * drawn on a y-axis shared by all sensors with the same unit, and the other on an axis of its own.
 * The sensor's GroupAxes and OwnAxes properties switch the two on and off through bindings. After
 * the first render, a one-shot background run (InsertAdditionalValues) loads a history range
 * sensor by sensor. A recurring background worker (RefreshValues) appends only the newest values.
 * ButtonTime_Click cancels the worker, clears every series and restarts both for the chosen time
 * range. The is_insert_running and stop_insert flags make a new history load wait for the previous
 * one, and Chart_Unloaded cancels the workers and releases the chart.
 */
using EvteRexLogger;
using BlueVIS_Middleware;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Primitives;


namespace BlueVIS_GUI
{
    /// <summary>
    /// Interaktionslogik für Chart.xaml
    /// </summary>
    public partial class Chart : UserControl, IDisposable
    {
        /// <summary>
        /// Items of the timeSelect combo box: -2 "live", -1 "manually", then one entry per stored
        /// measurement keyed by its ID. It stays null until AddMeasuringListToSelectBox runs.
        /// </summary>
        public ObservableCollection<ListObject> ListMeasuring { get; set; }
        /// <summary>
        /// Every axis checkbox made in CreateAxesForSensor is kept here so Chart_Unloaded can
        /// detach its Checked/Unchecked handlers.
        /// </summary>
        public List<CheckBox> CheckBoxes { get; set; } = new List<CheckBox>();

        /// <summary>
        /// One logger shared by all Chart instances, resolved once from the service provider
        /// returned by LogProvider.
        /// </summary>
        private static readonly ILog<Chart> Log = LogProvider.GetLogger().GetService<ILog<Chart>>();
        private readonly ControllerMain controllerMain;
        private readonly Group _group;
        /// <summary>
        /// Set in Chart_loaded before any sensor is added, so CreateAxesForSensor can already hide
        /// unit axes when the group has a favorite.
        /// </summary>
        private bool group_has_fav = false;
        /// <summary>
        /// Sensors passed to the constructor; axes and series are built from this list, while
        /// InsertAdditionalValues walks _group.Sensors to pick the load order.
        /// </summary>
        private readonly List<Sensor> _sensors;
        /// <summary>
        /// Used to turn units and axis names into digit strings for axis IDs and checkbox names.
        /// </summary>
        private readonly ASCIIEncoding _ascii = new ASCIIEncoding();
        /// <summary>
        /// True while an InsertAdditionalValues run is between its start handshake and its finally
        /// block.
        /// </summary>
        private bool is_insert_running = false;
        /// <summary>
        /// Set by a newly started InsertAdditionalValues to ask the running one to leave its sensor
        /// loop.
        /// </summary>
        private bool stop_insert = false;
        /// <summary>
        /// Flips after every axis created, unit axes and own axes alike, so axes alternate left,
        /// right, left in creation order.
        /// </summary>
        private bool odd = true;
        /// <summary>
        /// Holds both kinds of y-axis in one map: unit axes keyed by SensorUnitToAsciiName (e.g.
        /// "axes_10986"), own axes keyed by the raw "Name - Element" text.
        /// </summary>
        private Dictionary<string, NumericAxis> _yAxis;
        /// <summary>
        /// Maps a checkbox Name to the _yAxis key of the axis it shows or hides.
        /// </summary>
        private Dictionary<string, string> _yAxisCheckBoxes;
        /// <summary>
        /// Keyed by sensor ID; the presence of a key is what marks a sensor as already attached in
        /// AddSensorToChart.
        /// </summary>
        private Dictionary<int, SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double>> _DataSeries;
        /// <summary>
        /// Receives the same appended values as _DataSeries for each sensor ID.
        /// </summary>
        private Dictionary<int, SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double>> _DataSeriesOwn;
        /// <summary>
        /// Per-sensor lists with the same keys as _DataSeries; ButtonTime_Click iterates these keys
        /// to clear all three maps.
        /// </summary>
        private Dictionary<int, List<DateTime>> _dataSeriesLastDate;

        //Labels
        private readonly int hours_to_show = 2;
        /// <summary>
        /// Binding source for the loaded_sensors label; InsertAdditionalValues writes "loaded: x /
        /// n" into it while the history loads.
        /// </summary>
        private readonly LabelContent loadedLabel = new LabelContent();

        //Line Settings
        private readonly int checker_width = 200;
        /// <summary>
        /// Vertical margin above and below each axis checkbox.
        /// </summary>
        private readonly int checker_margin = 5;
        /// <summary>
        /// Together with a "fermenter" group type and an existing measurement, this makes the
        /// measurement start the zero point of the measurement-time axis.
        /// </summary>
        private readonly bool renderMeasuringIntoChart = true;
        /// <summary>
        /// Line thickness and point-marker size for all series; marker Width/Height are bound to
        /// it, and line thickness is read when the lines checkbox is checked.
        /// </summary>
        private LinesAndPointMarker linesAndPointMarker = new LinesAndPointMarker();
        /// <summary>
        /// Border and text brushes shared by all axis checkboxes.
        /// </summary>
        private Brush borderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFACAAB3");
        private Brush fontBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F6F6E");
        /// <summary>
        /// First-render flag: SciChart_Rendered starts the history load only while this is true and
        /// then clears it.
        /// </summary>
        private bool notRendered = true;
        /// <summary>
        /// Counts markers handed out per colour string, so sensors sharing a colour get different
        /// marker shapes.
        /// </summary>
        private Dictionary<string, int> nextMarker = new Dictionary<string, int>();

        /// <summary>
        /// Update suspender taken in Chart_Unloaded; Dispose disposes it again through a null
        /// check.
        /// </summary>
        private SciChart.Core.Framework.IUpdateSuspender token;


        /// <summary>
        /// Cancellation sources of the recurring refresh worker, stored under the key
        /// "valueProcessing".
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> backGroundWorker = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Initializes the Chart
        /// </summary>
        public Chart(List<Sensor> sensors, Group group, Xceed.Wpf.Toolkit.IntegerUpDown offsetForBinding)
        {
            // Must run first: every named element used below (loaded_sensors, offset, StackTime,
            // the axes) is created by it.
            InitializeComponent();
            // Empty text until the first history load writes its progress.
            loadedLabel.Text = "";
            controllerMain = ControllerMain.GetInstance();

            //Static_data
            Binding bindingLabel = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = loadedLabel,
                Path = new PropertyPath("Text")
            };
            // One-way, so the label follows loadedLabel.Text through LabelContent's
            // PropertyChanged.
            loaded_sensors.SetBinding(ContentProperty, bindingLabel);

            // Two-way, so this chart's offset field and the IntegerUpDown passed in always show
            // and set the same value.
            Binding bindingOffset = new Binding
            {
                Mode = BindingMode.TwoWay,
                Source = offsetForBinding,
                Path = new PropertyPath("Value")
            };
            // The offset value (in hours) is read later by SciChart_Rendered and ButtonTime_Click.
            offset.SetBinding(Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, bindingOffset);

            // Only stored here; axes and series are created in Chart_loaded, when the control is
            // in the visual tree.
            _sensors = sensors;
            _group = group;
            // Without the UseMeasuring right the whole time-selection stack is hidden but still
            // exists.
            if (!controllerMain.UserHasRight(Rights.ListOfRights.UseMeasuring))
                StackTime.Visibility = Visibility.Hidden;

            // Chart_Unloaded tears down workers and chart state when the control leaves the tree.
            this.Unloaded += Chart_Unloaded;


            // Labels:
            DateTimeXAxis.TextFormatting = ("HH:mm:ss" + "\n" + "dd MMM yy");
            // Same pattern as TextFormatting, so labels keep date and time even when the visible
            // range is under a day.
            DateTimeXAxis.SubDayTextFormatting = ("HH:mm:ss" + "\n" + "dd MMM yy");
            // Labels on this axis show elapsed time from this zero point; it starts two hours back
            // and is moved once the real range is known.
            MeasurementTimeXAxis.LabelProvider = new MeasurementXAxisLabelProvider(DateTime.Now.AddHours(-hours_to_show));

            Log.Verbose(" #end");
        }


        private void Chart_loaded(object sender, RoutedEventArgs e)
        {
            Log.Verbose("#start");
            // Must come before series and axes are added.
            sciChart.OnLoad(); // Workarround IndexOutOfRange Problem

            //Data Preperaion
            _dataSeriesLastDate = new Dictionary<int, List<DateTime>>();
            // All maps are rebuilt on each load because Chart_Unloaded sets _DataSeries,
            // _DataSeriesOwn and _yAxis to null.
            _DataSeries = new Dictionary<int, SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double>>();
            _DataSeriesOwn = new Dictionary<int, SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double>>();
            _yAxis = new Dictionary<string, NumericAxis>();
            _yAxisCheckBoxes = new Dictionary<string, string>();


            //Wenn ein Sensor als Favorit Markiert ist soll auch nur dieser initial angezeigt speicher
            foreach (Sensor sensor in _sensors)
            {
                // One favorite is enough; the scan stops at the first one.
                if (sensor.GetIsFavoriteInGroup(_group.ID))
                {
                    group_has_fav = true;
                    break;
                }
            }

            Log.Debug($"Checkboxes: {CheckBoxes.Count}");
            // Each call creates the sensor's axes and series and leaves both OwnAxes and GroupAxes
            // false.
            foreach (Sensor sensor in _sensors)
            {
                //start to add sensors
                AddSensorToChart(sensor);
            }
            Log.Debug($"Checkboxes: {CheckBoxes.Count}");

            // Runs after all series exist, so the bound IsVisible properties pick up the final
            // state. With a favorite, favorites go to their own axes and all others stay hidden;
            // without one, every sensor is shown on its unit axis.
            if (group_has_fav)
            {
                foreach (Sensor sensor in _sensors)
                {
                    if (sensor.GetIsFavoriteInGroup(_group.ID))
                        sensor.OwnAxes = true;
                    else
                        sensor.GroupAxes = false;
                }
            }
            else
            {
                foreach (Sensor sensor in _sensors)
                    sensor.GroupAxes = true;
            }

            // Synchronous first pull of the values from the last two refresh intervals, before the
            // recurring worker takes over.
            RefreshValues(init: false);//Display initially X values   
            StartValueProcessing();

            // Y-axes rescale continuously from the start; the checkbox is set to match.
            foreach (NumericAxis numericAxis in _yAxis.Values)
                numericAxis.AutoRange = AutoRange.Always;
            checkAutoScroll_Y.IsChecked = true;

            //handle SciChart.Rendered 
            this.Dispatcher.Invoke(() => notRendered = true);
            // The first Rendered event triggers the history load in SciChart_Rendered.
            sciChart.Rendered += SciChart_Rendered;

            Log.Verbose("#end");
        }

        private void AddSensorToChart(Sensor sensor)
        {
            // Checks and add YAxis into sciChart
            Log.Verbose($"#start sensorName: {sensor.Name}");

            //if sensor is assigned to an Donglevalueslist which does'nt exists
            if (controllerMain.GlobalVars.gDongleID == 0)
                return;

            //alredy attached
            if (_DataSeries.Keys.Contains(sensor.ID))
                return;


            // Axes are built first but added to sciChart.YAxes only at the end, after the series
            // that refer to their IDs.
            List<NumericAxis> AxesToSetModifier = CreateAxesForSensor(sensor);


            // Starts with capacity 0. Unsorted appends are accepted because history and live loads
            // can deliver points out of time order.
            var _dataSeries = new SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double>(0) { AcceptsUnsortedData = true };
            _DataSeries.Add(sensor.ID, _dataSeries);
            _dataSeriesLastDate.Add(sensor.ID, new List<DateTime>());

            SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double> _dataSeriesOwn = new SciChart.Charting.Model.DataSeries.XyDataSeries<DateTime, double>(0) { AcceptsUnsortedData = true };
            _DataSeriesOwn.Add(sensor.ID, _dataSeriesOwn);



            //Setting up Bindings
            Binding bindingGroupAxes = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = sensor,
                Path = new PropertyPath("GroupAxes"),
            };

            // OwnAxes drives the own-axis series; GroupAxes (above) drives the unit-axis series.
            Binding bindingOwnAxes = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = sensor,
                Path = new PropertyPath("OwnAxes"),
            };
            // These two bindings are shared by both markers of this sensor, so changing
            // LinesAndPointMarker resizes every marker.
            Binding bindingPointMarkerwidth = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = linesAndPointMarker,
                Path = new PropertyPath("PointMarkerWidth"),
            };
            Binding bindingPointMarkerHeight = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = linesAndPointMarker,
                Path = new PropertyPath("PointMarkerHeight"),
            };

            IPointMarker[] pointMarker;
            try
            {
             // Returns two markers of the same shape: index 0 for the unit-axis series, index 1
             // for the own-axis series.
             pointMarker = GetPointMarkerForSensor(sensor, bindingPointMarkerwidth, bindingPointMarkerHeight);
               
            }
            catch (System.NullReferenceException _e)
            {
                Log.Warning($"Error Get POINT MARKER: ", _e);
                // The error is logged and rethrown, so Chart_loaded's loop over sensors ends here.
                throw;
            }

            //Standard (GroupAxes)
            Color color_stroke = (Color)ColorConverter.ConvertFromString(sensor.GetColor(_group.ID));
            // Names the series for tooltips, e.g. name "Temp 1" and element "A" give "Temp_1-A".
            // It returns the same object, so both line series below draw this one data series.
            IDataSeries ds = FillData(_dataSeries, sensor.Name.Replace(" ", "_") + "-" + sensor.Element);
            // StrokeThickness 0 shows only point markers until the lines checkbox applies
            // LinesAndPointMarker.LineThickness. YAxisId ties the series to the shared unit axis.
            FastLineRenderableSeries rs = new FastLineRenderableSeries
            {
                Stroke = color_stroke,
                DataSeries = ds,
                StrokeThickness = 0,
                YAxisId = SensorUnitToAsciiName(sensor.Unit),
                PointMarker = pointMarker[0]
            };
            // White tooltip text is the default for dark series colours.
            String templateKey = "TooltipTemplate_white";
            //decides the font color by the perceived brightness (https://en.wikipedia.org/wiki/Relative_luminance)
            if (0.2126 * color_stroke.R + 0.7152 * color_stroke.G + 0.0722 * color_stroke.B > 128) templateKey = "TooltipTemplate_black";
            // TryFindResource yields null when the key is missing, which leaves the default
            // tooltip template in place.
            DataTemplate template = sciChart.TryFindResource(templateKey) as DataTemplate;
            RolloverModifier.SetTooltipTemplate(rs, template);
            RolloverModifier.SetTooltipContainerStyle(rs, sciChart.TryFindResource("TooltipStyle2") as Style);

            // Visibility then follows sensor.GroupAxes; Collapsed below is the look until the
            // binding changes it.
            rs.SetBinding(FastLineRenderableSeries.IsVisibleProperty, bindingGroupAxes);
            rs.Visibility = Visibility.Collapsed;
            // Series are added in pairs, unit series first, so RenderableSeries holds two entries
            // per attached sensor.
            sciChart.RenderableSeries.Add(rs);



            //OwnAxes
            string sensorName = sensor.Name + " - " + sensor.Element;
            // YAxisId is "Name - Element" with spaces replaced, e.g. "Temp 1 - A" becomes
            // "Temp_1_-_A". This matches the own axis Id set in CreateAxesForSensor.
            FastLineRenderableSeries rsOwn = new FastLineRenderableSeries
            {
                Stroke = (Color)ColorConverter.ConvertFromString(sensor.GetColor(_group.ID)),
                StrokeThickness = 0,
                DataSeries = ds,
                YAxisId = sensorName.Replace(" ", "_"),
                PointMarker = pointMarker[1]


            };
            // Reuses the template picked by brightness for the unit series, since both series have
            // the same colour.
            RolloverModifier.SetTooltipTemplate(rsOwn, template);
            RolloverModifier.SetTooltipContainerStyle(rsOwn, sciChart.TryFindResource("TooltipStyle2") as Style);

            // Visibility follows sensor.OwnAxes.
            rsOwn.SetBinding(FastLineRenderableSeries.IsVisibleProperty, bindingOwnAxes);
            rsOwn.Visibility = Visibility.Collapsed;
            sciChart.RenderableSeries.Add(rsOwn); 



            //Add Modifier
            foreach (NumericAxis axis in AxesToSetModifier)
            {
                // Each newly created axis gets its own drag modifier, so the user can drag-scale
                // every y-axis separately.
                var yAxisDragModifier = new YAxisDragModifier();
                yAxisDragModifier.AxisId = axis.Id;
                _modifierGroup.ChildModifiers.Add(yAxisDragModifier);

                //Add new Axis seperatly at last possition
                sciChart.YAxes.Add(axis);
            }
            // Both flags start false for every sensor; Chart_loaded sets the final values after
            // all sensors are attached.
            sensor.OwnAxes = false;
            sensor.GroupAxes = false;

            Log.Debug(MethodBase.GetCurrentMethod().Name + $"  #end  sensorName: {sensor.Name}");
        }

        /// <summary>
        /// creates Axes for one Sensor, usually in paar of two axes (one for a specific unit and one for a specific sensor-element-combination).
        /// If a unit already exists in this chart, then only the specific sensor-element-combination axes will be created.
        /// </summary>
        private List<NumericAxis> CreateAxesForSensor(Sensor sensor)
        {
            // Holds only axes created by this call; it is empty when both the unit axis and the
            // own axis already exist.
            List<NumericAxis> AxesToSetModifier = new List<NumericAxis>();

            // Create a new NumericAxis, will be used for Y-Axis for Group/Filtered View
            if (!_yAxis.ContainsKey(SensorUnitToAsciiName(sensor.Unit)))
            {
                // GrowBy adds 20% headroom above and below the data. The border colour is looked
                // up by sensor type in ChartColor.lineColorFromSensorType.
                NumericAxis yAxis = new NumericAxis
                {
                    AxisTitle = sensor.Unit,
                    Id = SensorUnitToAsciiName(sensor.Unit),
                    GrowBy = new DoubleRange(0.2, 0.2),
                    BorderThickness = new Thickness(0, 0, 1, 0),
                    BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(ChartColor.lineColorFromSensorType[sensor.SensorType]),
                    AutoRange = AutoRange.Once,

                };

                NumericAxis axisForRenderableSeries = yAxis;

                // The unit axis is shown only when the group has no favorite and this sensor is
                // not one; otherwise it starts collapsed.
                if (group_has_fav == false && sensor.GetIsFavoriteInGroup(_group.ID) == false)
                {
                    axisForRenderableSeries.Visibility = Visibility.Visible;
                }
                else
                {
                    axisForRenderableSeries.Visibility = Visibility.Collapsed;
                }


                // Copies GroupAxes once, without a binding, unlike the own-axis checkbox below.
                CheckBox check = new CheckBox();
                check.IsChecked = sensor.GroupAxes;
                check.Content = axisForRenderableSeries.AxisTitle;
                check.Width = checker_width;
                check.Margin = new Thickness(0, checker_margin, 0, checker_margin);
                // For unit "mV" the Id is "axes_10986", so the name is "check_axes_10986". It
                // contains only letters, digits and underscores.
                check.Name = "check_" + axisForRenderableSeries.Id.Replace(" ", "_").Replace("-", "");
                check.BorderBrush = borderBrush;
                check.Foreground = fontBrush;
                // Lets CheckAxes_Checked/Unchecked find the unit axis from the checkbox name.
                _yAxisCheckBoxes.Add(check.Name, SensorUnitToAsciiName(sensor.Unit));
                panelAxesChecker.Children.Add(check);
                // Checking or unchecking only changes the axis' visibility, not the series on it.
                check.Checked += CheckAxes_Checked;
                check.Unchecked += CheckAxes_Unchecked;

                //Add to temporary list because of Modifier
                CheckBoxes.Add(check);

                // Alternates alignment: if the previous axis went left, this one goes right.
                if (odd == true)
                {
                    axisForRenderableSeries.AxisAlignment = AxisAlignment.Left;
                    odd = !odd;
                }
                else
                {
                    axisForRenderableSeries.AxisAlignment = AxisAlignment.Right;
                    odd = !odd;
                }

                // Later sensors with the same unit find this key and reuse the axis.
                _yAxis.Add(SensorUnitToAsciiName(sensor.Unit), axisForRenderableSeries);

                //Add to temporary list because of Modifier
                AxesToSetModifier.Add(axisForRenderableSeries);
            }

            //YAxis for Owns
            string axisName = sensor.Name + " - " + sensor.Element;
            // Own axes are keyed by the unformatted "Name - Element" text, unlike unit axes.
            if (!_yAxis.ContainsKey(axisName))
            {
                // The title reads e.g. "Temp 1 - A in mV"; the Id uses underscores for spaces to
                // match the series' YAxisId.
                NumericAxis yAxis = new NumericAxis
                {
                    AxisTitle = axisName + " in " + sensor.Unit,
                    Id = axisName.Replace(" ", "_"),
                    GrowBy = new DoubleRange(0.2, 0.2),
                    BorderThickness = new Thickness(0, 0, 1, 0),
                };
                NumericAxis axisForRenderableSeries = yAxis;
                // The own axis border uses the sensor's own colour, so the axis and its series
                // match.
                axisForRenderableSeries.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(sensor.GetColor(_group.ID));
                axisForRenderableSeries.AutoRange = AutoRange.Once;

                // Starts from whatever OwnAxes holds at creation; AddSensorToChart resets the flag
                // to false only after this returns.
                if (sensor.OwnAxes)
                {
                    axisForRenderableSeries.Visibility = Visibility.Visible;
                }
                else
                {
                    axisForRenderableSeries.Visibility = Visibility.Collapsed;
                }

                //set Value from Yaxis to Checkbox
                Binding bindingCheck = new Binding
                {
                    Mode = BindingMode.OneWay,
                    Source = sensor,
                    Path = new PropertyPath("OwnAxes"),
                };

                // IsChecked is set now and then bound one-way, so later OwnAxes changes tick or
                // clear the box.
                CheckBox check = new CheckBox();
                check.IsChecked = sensor.OwnAxes;
                check.Content = axisForRenderableSeries.AxisTitle;
                check.Width = checker_width;
                check.BorderBrush = borderBrush;
                check.Foreground = fontBrush;
                check.Margin = new Thickness(0, checker_margin, 0, checker_margin);
                // Joins ASCII codes of the name after spaces and hyphens become underscores, e.g.
                // "T - A" becomes "T___A", then "check_8495959565".
                check.Name = "check_" + String.Join("", _ascii.GetBytes(axisName.Replace(" ", "_").Replace("-", "_")));//ASCII von . - _ 
                // Maps the digit-only checkbox name back to the raw "Name - Element" key of
                // _yAxis.
                _yAxisCheckBoxes.Add(check.Name, axisName);
                check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, bindingCheck);
                // Own-axis checkboxes go to the second panel, unit-axis checkboxes to the first.
                panelAxesChecker1.Children.Add(check);
                check.Checked += CheckAxes_Checked;
                check.Unchecked += CheckAxes_Unchecked;


                //Add to temporary list because of Modifier
                CheckBoxes.Add(check);


                if (odd == true)
                {
                    axisForRenderableSeries.AxisAlignment = AxisAlignment.Left;
                    odd = !odd;
                }
                else
                {
                    axisForRenderableSeries.AxisAlignment = AxisAlignment.Right;
                    odd = !odd;
                }

                // Registered under the raw name so the existence check above skips it next time.
                _yAxis.Add(axisName, axisForRenderableSeries);


                //Add to temporary list because of Modifier
                AxesToSetModifier.Add(axisForRenderableSeries);
            }

            // Both checkbox panels are collapsed after every call; ButtonYAxes_Click shows them.
            panelAxesChecker.Visibility = Visibility.Collapsed;
            panelAxesChecker1.Visibility = Visibility.Collapsed;

            Log.Debug(MethodBase.GetCurrentMethod().Name + $"  #end  sensorName: {sensor.Name}");

            return AxesToSetModifier;
        }

        /// <summary>
        /// processes event when chart is rendered (for the first time)
        /// </summary>
        private void SciChart_Rendered(object sender, EventArgs e)
        {
            // Only the first render starts the history load; later renders pass through.
            if (notRendered)
            {
                Log.Debug($"#start ; NotRendered = {notRendered}");

                // With at least one measurement for a fermenter group, the first entry's start and
                // stop times set the initial range.
                Dictionary<int, string> measuringFromGroup = controllerMain.GetMeasuringFromGroup(_group, 0);
                if (renderMeasuringIntoChart && _group.Type == "fermenter" && measuringFromGroup.Count >= 1)
                {
                    int mID = measuringFromGroup.Keys.First();
                    Dictionary<string, DateTime> measuringTimes = controllerMain.GetValuesForMeasuring(mID);

                    // Offset -1 tells InsertAdditionalValues to leave the measurement-time axis at
                    // the measurement start set two lines below.
                    StartFillValueProcessing(measuringTimes["timestart"].ToUniversalTime(), measuringTimes["timestop"].ToUniversalTime(), -1);

                    timeFrom.Value = measuringTimes["timestart"];
                    // Measurement-time labels count from the measurement start.
                    MeasurementTimeXAxis.LabelProvider = new MeasurementXAxisLabelProvider(measuringTimes["timestart"].ToLocalTime());
                    timeTo.Value = null;
                }
                else
                {
                    // Otherwise the last two hours (local time) are loaded.
                    Dictionary<string, DateTime> measuringTimes = new Dictionary<string, DateTime>
                    {
                        { "timestart", DateTime.Now.AddHours(-hours_to_show) },
                        { "timestop", DateTime.Now }
                    };

                    // The offset field's hours are passed on, so InsertAdditionalValues places the
                    // axis zero at start plus offset, or later if data begins later.
                    StartFillValueProcessing(measuringTimes["timestart"].ToUniversalTime(), measuringTimes["timestop"].ToUniversalTime(), Convert.ToInt32(offset.Value));

                    timeFrom.Value = measuringTimes["timestart"];
                    timeTo.Value = null;
                }

                // Cleared after the load has been queued, so later renders never start another
                // one.
                notRendered = false;
            }
        }

        /// <summary>
        /// Sets the series name and returns the same object typed as IDataSeries.
        /// </summary>
        private static IDataSeries FillData(IXyDataSeries<DateTime, double> dataSeries, string name)
        {
            dataSeries.SeriesName = name;
            return dataSeries;
        }

        /// <summary>
        /// Sensorunits can't be used as sciChart axis id's, because sciChart's Xaml-Parser can't handle symbols like this: µ° - even if masked in CDATA. So here the Units are converted to ASCII. This is only to maintain uniqueness.
        /// </summary>
        private string SensorUnitToAsciiName(string unit)
        {
            // Example: "mV" has ASCII codes 109 and 86 and becomes "axes_10986".
            return "axes_" + string.Join("", _ascii.GetBytes(unit));
        }

        /// <summary>
        /// set up the measurement selection when inital starting the chart
        /// </summary>
        internal void AddMeasuringListToSelectBox(Dictionary<int, string> measurings)
        {
            Log.Verbose($"#start");
            // IDs -2 and -1 are reserved for live and manual modes and are matched in
            // ComboBox_SelectionChanged and ButtonTime_Click.
            ListMeasuring = new ObservableCollection<ListObject>
            {
                 new ListObject(-2, "live", "live"),
                 new ListObject(-1, "manually", "manually")
            };
            timeSelect.SelectedIndex = 0;
            // In live mode only the start time is editable.
            timeTo.IsEnabled = false;

            // Stored measurements follow the two fixed entries, with the ID kept for
            // GetValuesForMeasuring.
            foreach (int id in measurings.Keys)
            {
                ListMeasuring.Add(new ListObject(id, measurings[id], measurings[id]));
            }
            timeSelect.ItemsSource = ListMeasuring;
            timeSelect.DisplayMemberPath = "Name";
            // Subscribed after the items are set; from here on every selection change updates the
            // time fields.
            timeSelect.SelectionChanged += ComboBox_SelectionChanged;
            Log.Verbose($"#end");
        }

        /// <summary>
        /// update the measurement selection
        /// </summary>
        internal void AddMeasuringToSelectBox(int mID, string Name)
        {
            Log.Verbose($"#start");
            // Measurements reported before the list exists are ignored.
            if (ListMeasuring == null) { return; }
            ListMeasuring.Add(new ListObject(mID, Name, Name));
            //refresh items
            timeSelect.ItemsSource = ListMeasuring;
            Log.Verbose($"#end");

        }
        /// <summary>
        /// Adjusts the time range controls to the selected measurement
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change of selection only prepares the time fields; data is reloaded in
            // ButtonTime_Click.
            ListObject item = (sender as ComboBox).SelectedItem as ListObject;
            switch (item.id)
            {
                // Live: the range is open-ended (timeTo null), and auto-scroll can be toggled.
                case -2: //live
                    timeTo.IsEnabled = false;
                    timeFrom.IsEnabled = true;
                    checkAutoScroll.IsEnabled = true;
                    Dictionary<int, string> measuringFromGroup = controllerMain.GetMeasuringFromGroup(_group, 0);
                    // Same rule as SciChart_Rendered: a fermenter group with a measurement starts
                    // at the measurement start, otherwise two hours back.
                    if (_group.Type == "fermenter" && measuringFromGroup.Count >= 1)
                    {
                        int mID = measuringFromGroup.Keys.First();
                        Dictionary<string, DateTime> liveMeasuringTimes = controllerMain.GetValuesForMeasuring(mID);
                        timeFrom.Value = liveMeasuringTimes["timestart"];
                    }
                    else
                    {
                        timeFrom.Value = DateTime.UtcNow.AddHours(-hours_to_show);
                    }
                    timeTo.Value = null;
                    break;
                // Manual: both ends are editable, and an empty end time defaults to now (UTC).
                case -1: //manually
                    timeTo.IsEnabled = true;
                    timeFrom.IsEnabled = true;
                    checkAutoScroll.IsEnabled = false;

                    if (!timeTo.Value.HasValue)
                    {
                        timeTo.Value = DateTime.UtcNow;
                    }

                    break;
                // Stored measurement: both fields are locked to that measurement's start and stop.
                default:
                    timeTo.IsEnabled = false;
                    timeFrom.IsEnabled = false;
                    Dictionary<string, DateTime> measuringTimes = controllerMain.GetValuesForMeasuring(item.id);
                    timeFrom.Value = measuringTimes["timestart"];
                    timeTo.Value = measuringTimes["timestop"];
                    checkAutoScroll.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// send from sciChart to controller and the controller switches to the right site
        /// </summary>
        public void SetFromValueForMeasering(DateTime? from)
        {
            // Index 0 is the "live" entry, so this switches the chart to live mode.
            timeSelect.SelectedIndex = 0;
            if (!from.HasValue)
            {
                // No start given means the last two hours.
                from = DateTime.Now.AddHours(-hours_to_show);
            }
            timeFrom.Value = from;
            // Live mode has no end time.
            timeTo.Value = null;
        }







        /// <summary>
        /// creates two point markers for a sensor, one for the group axes and one for the own axes
        /// </summary>
        private IPointMarker[] GetPointMarkerForSensor(Sensor sensor, BindingBase _pointMarkerWidth, BindingBase _pointMarkerHeight )
        {
            string markercolor = sensor.GetColor(_group.ID);
            // Rebuilds the counter map if it is ever null.
            if (nextMarker == null)
                nextMarker = new Dictionary<string, int>();

            // The first sensor of a given colour starts at shape 0.
            if (!nextMarker.Keys.Contains(markercolor))
            {
                nextMarker.Add(markercolor, 0);
            }

            BasePointMarker[] newPointMarker = new BasePointMarker[2];
            BasePointMarker newPointMarkerDataBase;
            BasePointMarker newPointMarkerOwnAxes;

            // Counter modulo 4 picks the shape: 0 cross, 1 ellipse, 2 square, 3 triangle. The
            // fifth sensor of the same colour gets a cross again.
            int markerkey = nextMarker[markercolor] % 4;
            switch (markerkey)
            {
                case 0:
                    newPointMarkerDataBase = new CrossPointMarker();
                    newPointMarkerOwnAxes = new CrossPointMarker();
                    break;
                case 1:
                    newPointMarkerDataBase = new EllipsePointMarker();
                    newPointMarkerOwnAxes = new EllipsePointMarker();
                    break;
                case 2:
                    newPointMarkerDataBase = new SquarePointMarker();
                    newPointMarkerOwnAxes = new SquarePointMarker();
                    break;
                case 3:
                    newPointMarkerDataBase = new TrianglePointMarker();
                    newPointMarkerOwnAxes = new TrianglePointMarker();
                    break;
                default:
                    newPointMarkerDataBase = new CrossPointMarker();
                    newPointMarkerOwnAxes = new CrossPointMarker();
                    break;
            }

            //DataBase
            newPointMarkerDataBase.Stroke = (Color)ColorConverter.ConvertFromString(markercolor);
            // Size comes from the shared bindings to LinesAndPointMarker, not from fixed values.
            newPointMarkerDataBase.SetBinding(WidthProperty, _pointMarkerWidth);
            newPointMarkerDataBase.SetBinding(HeightProperty, _pointMarkerHeight);
            newPointMarker[0] = newPointMarkerDataBase;

            //OwnAxes
            newPointMarkerOwnAxes.Stroke = (Color)ColorConverter.ConvertFromString(sensor.GetColor(_group.ID));
            newPointMarkerOwnAxes.SetBinding(WidthProperty, _pointMarkerWidth);
            newPointMarkerOwnAxes.SetBinding(HeightProperty, _pointMarkerHeight);
            newPointMarker[1] = newPointMarkerOwnAxes;

            // Incremented after use, so the next sensor with this colour gets the next shape.
            nextMarker[markercolor]++;


            Log.Verbose($"#end");

            return newPointMarker;
        }

        /// <summary>
        /// Prepare new Thread to Insert continously new Measuring Values into the Chart
        /// </summary>
        private void StartValueProcessing()
        {
            Log.Verbose($"#start");
            try
            {
                // Only one recurring worker is kept, under this key.
                var backGrouind_id = "valueProcessing";

                Action refreshVals = () =>
                {
                    RefreshValues();
                };

                if (!backGroundWorker.ContainsKey(backGrouind_id))
                {
                    // StartBackgroundProcessing returns the CancellationTokenSource used later to
                    // stop the repeating RefreshValues.
                    backGroundWorker.Add("valueProcessing", controllerMain.StartBackgroundProcessing(refreshVals, true));
                }
                else
                {
                    Log.Debug("Reload BackgroundWorker");
                    try
                    {
                        // An existing worker is first cancelled through a one-shot background
                        // call, then replaced, so only one refresh loop is active.
                        ControllerMain.StartBackgroundProcessingSingleRun(backGroundWorker[backGrouind_id].Cancel);
                    }
                    catch (Exception e)
                    {

                        Log.Warning("Error2103e - > StartValueProcessing - Object Disposed?", e);
                        // The rethrow reaches the outer catch, which logs it; the old entry then
                        // stays in backGroundWorker.
                        throw;
                    }
                    backGroundWorker.Clear();
                    backGroundWorker.Add("valueProcessing", controllerMain.StartBackgroundProcessing(refreshVals, true));
                }

            }
            catch (Exception e)
            {
                Log.Warning("Error2103d, StartValueProcessing", e);
            }


            Log.Verbose($"#end");
        }


        /// <summary>
        /// Prepare new Thread to Insert initially additional Measuring Values into the Chart
        /// </summary>
        private void StartFillValueProcessing(DateTime timeFrom, DateTime timeTo, int offset)
        {
            Log.Verbose($"#start");
            // The lambda captures this call's range and offset; each call queues one independent
            // run.
            Action refreshVals = () =>
            {
                InsertAdditionalValues(timeFrom, timeTo, offset);
            };
            ControllerMain.StartBackgroundProcessingSingleRun(refreshVals);
            Log.Verbose($"#end");
        }
        /// <summary>
        /// Task for background processing: reload the current measuring values
        /// </summary>
        private void RefreshValues(bool init = false)
        {
            Log.Verbose($"#start");
            try
            {
                // Looks back two refresh intervals, e.g. a 5000 ms interval reads from now minus
                // 10 s, so consecutive runs overlap rather than leave gaps.
                string now_ts = Utilities.GetTimestamp(DateTime.UtcNow.AddMilliseconds(-(Configuration.GetInstance().IntervalRefreshValues * 2)));
                if (init)
                {
                    // With init the look-back is 3,600,000 ms × 2 = 7,200,000 ms, the full two
                    // hours.
                    now_ts = Utilities.GetTimestamp(DateTime.UtcNow.AddMilliseconds(-(3600000 * hours_to_show)));
                }

                // Utilities.GetTimestamp returns text that is parsed here into the numeric
                // timestamp the controller query expects.
                double now = Convert.ToDouble(now_ts);

                // Without an end time the default -1 is passed to the controller query.
                InsertValuesIntoChart(now);
            }
            catch (Exception e)
            {
                Log.Warning("Error2103b, $refreshValues: ", e);
            }
            Log.Verbose($"#end");

        }

        /// <summary>
        /// Task for background processing: reload the measuring values between "from" and "to"
        /// </summary>
        private void InsertAdditionalValues(DateTime from, DateTime to, int local_offset)
        {
            Log.Verbose($"#start");
            // Asks any running load to stop, waits in 500 ms steps until it has cleared
            // is_insert_running, then claims the flag for this run.
            stop_insert = true;
            while (is_insert_running) Thread.Sleep(500);
            is_insert_running = true;
            stop_insert = false;
            try
            {

            // Both ends become numeric timestamps for GetValuesForSensor.
            double fromAsDouble = Convert.ToDouble(Utilities.GetTimestamp(from));
            double toAsDouble = Convert.ToDouble(Utilities.GetTimestamp(to));

            //What will be in Label loaded_sensors written
            string loaded_sensors_total_sensor_count = _DataSeries.Keys.Count.ToString();
            // Progress counts against _DataSeries entries, e.g. "loaded: 0 / 6" for six attached
            // sensors.
            int loaded_sensors = 0;
            loadedLabel.Text = "loaded: " + loaded_sensors.ToString() + " / " + loaded_sensors_total_sensor_count;



            //in which order to load the Sensors

            List<int> loaded = new List<int>();
            loaded_sensors = 0;
            // Each pass loads one sensor and ends when all group sensors are loaded or a newer run
            // sets stop_insert.
            while (!stop_insert && loaded_sensors < _group.Sensors.Count)
            {
                //first fav
                int next = -3;

                //own axes
                foreach (Sensor sensor in _group.Sensors.Where(sensor => (sensor.GetIsFavoriteInGroup(_group.ID) && (sensor.OwnAxes || sensor.GroupAxes) && !loaded.Contains(sensor.ID))))
                {
                    // Each tier keeps the last matching sensor. Tiers: visible favorites, then any
                    // visible sensor, then hidden favorites, then anything left. Example: IDs 5
                    // (visible favorite), 7 (visible), 9 (hidden) load as 5, 7, 9.
                    next = sensor.ID;
                }
                //only grouppaxes
                if (next < 0)
                    foreach (Sensor sensor in _group.Sensors.Where(sensor => (sensor.OwnAxes || sensor.GroupAxes) && !loaded.Contains(sensor.ID)))
                    {
                        next = sensor.ID;
                    }
                //fav which is not in own or group
                if (next < 0)
                    foreach (Sensor sensor in _group.Sensors.Where(sensor => sensor.GetIsFavoriteInGroup(_group.ID) && !loaded.Contains(sensor.ID)))
                    {
                        next = sensor.ID;
                    }

                //just load all
                if (next < 0)
                    foreach (int key in _group.Sensors.Select(sensor => sensor.ID))
                    {
                        if (!loaded.Contains(key))
                            next = key;
                    }


                // Only a positive ID is loaded, counted and marked as done.
                if (next > 0)
                {
                    // The single-sensor overload has no catch; an error leaves this method and the
                    // finally block still clears is_insert_running.
                    InsertValuesIntoChart(next, fromAsDouble, toAsDouble);
                    loaded_sensors++;
                    loadedLabel.Text = "loaded: " + loaded_sensors.ToString() + " / " + loaded_sensors_total_sensor_count;
                    loaded.Add(next);
                }
            }
            //Change Measuringtime if offset is set
            if (local_offset >= 0)
            {
                DateTime minTimestamp = DateTime.MaxValue;
                foreach (var xy_dataseries in _DataSeries.Values)
                {
                    DateTime currentTimestamp = (DateTime)xy_dataseries.XMin;
                    if (currentTimestamp < minTimestamp)
                        minTimestamp = currentTimestamp;
                }
                // ButtonTime_Click has already moved from back by the offset, so adding it here
                // returns to the chosen start time.
                if (from.AddHours(local_offset) < minTimestamp)
                {
                    SetMeasurementTimeXAxisLabelProvider(minTimestamp.ToLocalTime());
                }
                else
                {
                    SetMeasurementTimeXAxisLabelProvider(from.AddHours(local_offset).ToLocalTime());
                }
            }

            }
            finally
            {
                //insert_complete
                is_insert_running = false;
            }
            // A run cut short by a newer one skips this, so only the last completed load
            // re-enables the button and zooms to fit all data.
            if (!stop_insert)
                buttonTime.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    buttonTime.IsEnabled = true;
                    sciChart.ZoomExtents();
                }));
            Log.Verbose($"#end");
        }

        private void SetMeasurementTimeXAxisLabelProvider(DateTime dateTime)
        {
            // Runs on the background load thread, so the axis change is marshalled to the UI
            // thread.
            Action act = () =>
            {
                MeasurementTimeXAxis.LabelProvider = new MeasurementXAxisLabelProvider(dateTime);
            };
            this.Dispatcher.Invoke(act);
        }

        /// <summary>
        /// Task for background processing: check for new measuring values for each sensor and add them to the chart
        /// </summary>
        private void InsertValuesIntoChart(double timeFrom, double timeTo = -1)
        {
            Log.Verbose($"#start");
            // Each sensor is queried separately; an error is logged for that sensor and the rest
            // still get their values.
            foreach (int sensorID in _DataSeries.Keys)
            {
                try
                {
                    Dictionary<DateTime, double> newValues = controllerMain.GetValuesForSensor(sensorID, timeFrom, timeTo);
                    // The same points go into both maps of the sensor.
                    _DataSeries[sensorID].Append(newValues.Keys, newValues.Values);
                    _DataSeriesOwn[sensorID].Append(newValues.Keys, newValues.Values);


                }
                catch (Exception e)
                {
                    Log.Warning($"Error2103c, $insertValuesintoChart", e);
                }

            }
            Log.Verbose($"#end");
        }
        /// <summary>
        /// Single-sensor variant used by the history load; errors are passed to the caller.
        /// </summary>
        private void InsertValuesIntoChart(int sensorID, double timeFrom, double timeTo = -1)
        {
            Log.Verbose($"#start");
            Dictionary<DateTime, double> newValues = controllerMain.GetValuesForSensor(sensorID, timeFrom, timeTo);
            _DataSeries[sensorID].Append(newValues.Keys, newValues.Values);
            _DataSeriesOwn[sensorID].Append(newValues.Keys, newValues.Values);
            Log.Verbose($"#end");

        }

        private void ButtonYAxes_Click(object sender, RoutedEventArgs e)
        {
            // If either panel is collapsed, both are shown; only when both are visible are both
            // hidden.
            if (panelAxesChecker.Visibility == Visibility.Collapsed || panelAxesChecker1.Visibility == Visibility.Collapsed)
            {
                panelAxesChecker.Visibility = Visibility.Visible;
                panelAxesChecker1.Visibility = Visibility.Visible;
                label_state.Content = "(click to hide):";
            }
            else
            {
                panelAxesChecker.Visibility = Visibility.Collapsed;
                panelAxesChecker1.Visibility = Visibility.Collapsed;
                label_state.Content = "(click to show):";
            }
        }


        /// <summary>
        /// Always makes the x-axes follow incoming data; Once fits them once and then leaves the
        /// range to the user.
        /// </summary>
        private void CheckAutoScroll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var axis in sciChart.XAxes)
            {
                axis.AutoRange = AutoRange.Always;
            }
        }

        private void CheckAutoScroll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var axis in sciChart.XAxes)
            {
                axis.AutoRange = AutoRange.Once;
            }
        }

        /// <summary>
        /// Applies to unit axes and own axes alike, since both live in _yAxis.
        /// </summary>
        private void CheckAutoScrollY_Checked(object sender, RoutedEventArgs e)
        {
            foreach (NumericAxis yAxis in _yAxis.Values)
                yAxis.AutoRange = AutoRange.Always;
        }

        private void CheckAutoScrollY_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (NumericAxis yAxis in _yAxis.Values)
                yAxis.AutoRange = AutoRange.Once;
        }

        private void CheckAxes_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox yAxisCheckbox = (CheckBox)sender;
            try
            {
                // Two lookups, checkbox name to axis key to axis; a missing key is logged instead
                // of thrown.
                _yAxis[_yAxisCheckBoxes[yAxisCheckbox.Name]].Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Log.Warning("checkAxes_Checked", ex);
            }
        }

        private void CheckAxes_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox yAxisCheckbox = (CheckBox)sender;
            try
            {
                // Hides only the axis; its series stays visible unless its sensor flag changes.
                _yAxis[_yAxisCheckBoxes[yAxisCheckbox.Name]].Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Log.Warning("checkAxes_Checked", ex);
            }
        }

        private void CheckLines_Checked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < sciChart.RenderableSeries.Count; i++)
            {
                // Applies the current LineThickness (default 2) to every series, both unit-axis
                // and own-axis.
                sciChart.RenderableSeries[i].StrokeThickness = linesAndPointMarker.LineThickness;
            }
        }

        private void CheckLines_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < sciChart.RenderableSeries.Count; i++)
            {
                // Thickness 0 leaves only point markers.
                sciChart.RenderableSeries[i].StrokeThickness = 0;
            }
        }

        private void CheckPointMarker_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckPointMarker_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// button to update the timespan of the chart
        /// </summary>
        public void ButtonTime_Click(object sender, RoutedEventArgs e)
        {
            using (new OverrideCursor())
            {
                //Stop running Thread
                foreach (string key in backGroundWorker.Keys)
                {
                    // Stops the recurring refresh. A history load still running is ended by the
                    // handshake at the start of the next InsertAdditionalValues.
                    ControllerMain.StartBackgroundProcessingSingleRun(backGroundWorker[key].Cancel);
                }
                backGroundWorker.Clear();


                // Defaults to the last two hours (UTC) when the time fields are empty.
                DateTime from = DateTime.UtcNow.AddHours(-hours_to_show);
                DateTime to = DateTime.UtcNow;

                ListObject item = (ListObject)timeSelect.SelectedItem;

                // All series are emptied before reloading, so the new range replaces the old data.
                foreach (int key in _dataSeriesLastDate.Keys)
                {
                    _dataSeriesLastDate[key].Clear();
                    _DataSeries[key].Clear();
                    _DataSeriesOwn[key].Clear();
                }
                // Offset in hours from the offset field; null skips the shift below.
                var local_offset = offset.Value;

                switch (item.id)
                {
                    // Live: load history for the chosen start, then restart the recurring refresh.
                    case -2: //live
                        if (checkAutoScroll.IsChecked == true)
                        {
                            foreach (var axis in sciChart.XAxes)
                            {
                                axis.AutoRange = AutoRange.Always;
                            }
                        }
                        checkAutoScroll.IsEnabled = true;
                        // The time fields hold local time; queries use UTC.
                        if (timeFrom.Value.HasValue)
                        {
                            from = timeFrom.Value.Value;
                            from = from.ToUniversalTime();
                        }

                        Dictionary<int, string> measuringFromGroup = controllerMain.GetMeasuringFromGroup(_group, 0);

                        int measuring_offset = -1;
                        // For a fermenter with a measurement, labels count from its start and -1
                        // keeps InsertAdditionalValues from moving that zero; otherwise the offset
                        // is passed on.
                        if (renderMeasuringIntoChart && _group.Type == "fermenter" && measuringFromGroup.Count >= 1)
                        {
                            int mID = measuringFromGroup.Keys.First();
                            Dictionary<string, DateTime> measuringTimes = controllerMain.GetValuesForMeasuring(mID);
                            MeasurementTimeXAxis.LabelProvider = new MeasurementXAxisLabelProvider(measuringTimes["timestart"].ToLocalTime());
                        }
                        else
                        {
                            MeasurementTimeXAxis.LabelProvider = new MeasurementXAxisLabelProvider(from.ToLocalTime());
                            measuring_offset = Convert.ToInt32(offset.Value);
                        }



                        // Loads earlier data by the offset, e.g. start 10:00 with offset 2 loads
                        // from 08:00; InsertAdditionalValues adds the 2 hours back for the axis
                        // zero.
                        if (local_offset != null)
                        {
                            //Zeitverschiebung zurücksetzen negativ machen (im backend dann addieren)
                            double local_offset_to_double = -Convert.ToDouble(local_offset);
                            from = from.AddHours(local_offset_to_double);
                        }



                        // The one-shot history load is queued before the recurring refresh is
                        // restarted.
                        StartFillValueProcessing(from, to, measuring_offset);

                        StartValueProcessing();
                        // Reapplies the auto-scroll choice after the reload.
                        if (checkAutoScroll.IsChecked == true)
                        {
                            foreach (var axis in sciChart.XAxes)
                            {
                                axis.AutoRange = AutoRange.Always;
                            }
                        }
                        else
                        {
                            foreach (var axis in sciChart.XAxes)
                            {
                                axis.AutoRange = AutoRange.Once;
                            }
                        }
                        break;
                    // Manual range or stored measurement: a fixed range with no recurring refresh.
                    default:
                        foreach (var axis in sciChart.XAxes)
                        {
                            axis.AutoRange = AutoRange.Always;
                        }
                        checkAutoScroll.IsEnabled = false;

                        if (timeFrom.Value.HasValue)
                        {
                            from = timeFrom.Value.Value;
                            from = from.ToUniversalTime();
                        }

                        // Labels count from the chosen start, before the offset shift below.
                        MeasurementTimeXAxis.LabelProvider = new MeasurementXAxisLabelProvider(from.ToLocalTime());



                        if (local_offset != null)
                        {
                            //Zeitverschiebung zurücksetzen negativ machen (im backend dann addieren)
                            double local_offset_to_double = -Convert.ToDouble(local_offset);
                            from = from.AddHours(local_offset_to_double);
                        }


                        // An empty end keeps "now"; otherwise the chosen end is converted to UTC.
                        if (timeTo.Value.HasValue)
                        {
                            to = timeTo.Value.Value;
                            to = to.ToUniversalTime();
                        }
                        // Only manual mode passes the offset; a stored measurement keeps its start
                        // as the axis zero.
                        if (item.id == -1)//manuel
                            StartFillValueProcessing(from, to, Convert.ToInt32(offset.Value));
                        else //Measured Value
                            StartFillValueProcessing(from, to, -1);

                        // X-axes end on Once; the load thread calls ZoomExtents when it finishes.
                        foreach (var axis in sciChart.XAxes)
                        {
                            axis.AutoRange = AutoRange.Once;
                        }
                        break;
                }
            }
        }

        private void ButtonExport_Copy_Click(object sender, RoutedEventArgs e)
        {
            // The exporter is expected under tools\export in the application directory.
            string exportPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tools", "export", "BlueVisExport.exe");
            string measuringName = ((ListObject)timeSelect.SelectedValue).Name;
            // Missing times fall back to now; dates use the current culture's default format.
            string tfrom= (timeFrom.Value ?? DateTime.Now).ToLocalTime().ToString();
            string tto = (timeTo.Value ?? DateTime.Now).ToLocalTime().ToString();
            // Double quotes in the group name are backslash-escaped so it stays one quoted
            // argument.
            string groupname = _group.Name?.Replace("\"", "\\\"");

            // Three quoted arguments: start, end, group name.
            string args = "\"" + tfrom + "\" \"" + tto + "\" \"" + groupname + "\"";

            if (File.Exists(exportPath))
            {
                // Launched as a separate process only if the file exists; otherwise an error is
                // logged.
                Process.Start(exportPath, args);
            }
            else
            {
                Log.Error($"Exporter Executable File not found: {exportPath}");

            }
        }
        /// <summary>
        /// A left click opens the button's context menu below it, the same menu a right click would
        /// show.
        /// </summary>
        private void ButtonExport_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).ContextMenu.IsEnabled = true;
            ((Button)sender).ContextMenu.PlacementTarget = ((Button)sender);
            ((Button)sender).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            ((Button)sender).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Save dialogs start on the user's desktop with the given filter.
        /// </summary>
        public static SaveFileDialog CreateFileDialog(string filter)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = filter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
            };
            return dialog;
        }

        private void PRINT_Click(object sender, RoutedEventArgs e)
        {
            // Sends the chart as it is drawn to the print dialog.
            sciChart.Print(null);
        }

        private void PNG_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = CreateFileDialog("PNG | *.png");
            if (dialog.ShowDialog() == true)
            {
                // Saves the chart at its current on-screen size.
                sciChart.ExportToFile(dialog.FileName, SciChart.Core.ExportType.Png, false);
            }
        }

        private void PNG_BIG_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = CreateFileDialog("PNG | *.png");
            if (dialog.ShowDialog() == true)
            {
                // Renders at a fixed 4580 × 1200 pixels, whatever the on-screen size.
                sciChart.ExportToFile(dialog.FileName, SciChart.Core.ExportType.Png, true, new Size(4580, 1200));
            }
        }

        private void PNG_In_MEMORY_Click(object sender, RoutedEventArgs e)
        {
            // Puts a bitmap of the chart on the clipboard without a file.
            Clipboard.SetImage(sciChart.ExportToBitmapSource());
        }

        private void Chart_Unloaded(object sender, RoutedEventArgs e)
        {
            Log.Verbose($"#start");

            // Updates are suspended and the suspender is disposed at once; Dispose later disposes
            // it again.
            token = sciChart?.SuspendUpdates();
            token?.Dispose();
            // After this, any RefreshValues still running fails on the null maps inside its catch
            // and only logs.
            _yAxis = null;
            _yAxisCheckBoxes = new Dictionary<string, string>();
            _DataSeries = null;
            _DataSeriesOwn = null;
            nextMarker = new Dictionary<string, int>();
            // Detaches the handlers attached in CreateAxesForSensor before the list is replaced.
            foreach (CheckBox c in CheckBoxes)
            {
                c.Checked -= CheckAxes_Checked;
                c.Unchecked -= CheckAxes_Unchecked;
            }
            CheckBoxes = new List<CheckBox>();

            //Stop the Thread
            try
            {
                // Cancels and disposes every worker's token source; errors are logged so unloading
                // continues.
                foreach (var entry in backGroundWorker.Select(entry => entry.Value))
                {
                    entry.Cancel();
                    entry.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Cancellation Token on Unload",ex);
 
            }
            // The chart is disposed last, after the workers that feed it are cancelled.
            sciChart?.Dispose();

            Log.Verbose($"#end");

        }

        public void Dispose()
        {
            // Releases only the update suspender.
            token?.Dispose();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// LabelProvider for measurement time show as timestamp
        /// </summary>
        private class MeasurementXAxisLabelProvider : LabelProviderBase
        {
            /// <summary>
            /// Point from which elapsed time is counted; a new provider is assigned whenever the
            /// zero point changes.
            /// </summary>
            public DateTime zeroPoint;
            public MeasurementXAxisLabelProvider(DateTime zeroPoint)
            {
                this.zeroPoint = zeroPoint;
            }

            /// <summary>
            /// Example with zero 08:00: 09:30 gives "01:30", 07:45 gives "-00:15", and a 1 day 2 h
            /// 5 min gap gives "1.02:05". The sign is added by hand because these TimeSpan formats
            /// drop it.
            /// </summary>
            public override string FormatLabel(IComparable dataValue)
            {
                //X value is DateTime
                DateTime timestamp = Convert.ToDateTime(dataValue);
                TimeSpan duration = timestamp.Subtract(zeroPoint);
                return (duration < TimeSpan.Zero ? "-" : "")
                + (duration.TotalDays >= 1 || duration.TotalDays <= -1 ? duration.ToString("d\\.") : "")
                + duration.ToString("hh\\:mm");
            }
            /// <summary>
            /// Cursor labels use the same relative format as axis labels.
            /// </summary>
            public override string FormatCursorLabel(IComparable dataValue)
            {
                return FormatLabel(dataValue);
            }
        }

        /// <summary>
        /// Converter that passes the checked state of a checkbox through as bool.
        /// </summary>
        private class IsCheckedConverter : IValueConverter
        {
            /// <summary>
            /// Casts to bool; a value that is not a bool throws.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if ((bool)value) return true;
                return false;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (bool)value;
            }
        }



        #region Property Changed

        /// <summary>
        /// Bindable text holder; each set raises PropertyChanged for "Text", even when the value is
        /// unchanged.
        /// </summary>
        public class LabelContent : INotifyPropertyChanged
        {
            public string Text
            {
                get { return text; }
                set
                {
                    text = value;
                    Changed("Text");
                }
            }

            private string text = "";

            public event PropertyChangedEventHandler PropertyChanged;

            private void Changed(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private class LinesAndPointMarker : INotifyPropertyChanged
        {
            public static readonly int default_lineStroke = 2;
            public static readonly int default_pointMarkerWidth = 4;
            public static readonly int default_pointMarkerHeight = 4;
            private int lineStroke = default_lineStroke;
            private int pointMarkerWidth = default_pointMarkerWidth;
            private int pointMarkerHeight = default_pointMarkerHeight;

            public event PropertyChangedEventHandler PropertyChanged;

            public int LineThickness
            {
                get { return lineStroke; }
                set
                {
                    lineStroke = value;
                    Changed("LineThickness");

                }
            }

            /// <summary>
            /// Setting this raises PropertyChanged, which resizes every marker bound in
            /// GetPointMarkerForSensor.
            /// </summary>
            public int PointMarkerWidth
            {
                get { return pointMarkerWidth; }
                set
                {
                    pointMarkerWidth = value;
                    Changed("PointMarkerWidth");
                }
            }
            public int PointMarkerHeight
            {
                get { return pointMarkerHeight; }
                set
                {
                    pointMarkerHeight = value;
                    Changed("PointMarkerHeight");
                }
            }

            /// <summary>
            /// Raises PropertyChanged with the given property name for any bound targets.
            /// </summary>
            private void Changed(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion



    }
}
