/*
 * Shows one sensor group as four data grids and a chart. Sensors are sorted into the grids by
 * their Position: entry, exit, soft, and everything else as main. Each grid starts on the group's
 * favorite sensors and has a button to switch to the full list. The group constructor wires it up
 * in this order: register a favorite converter, bind the group name, sort the sensors, pick each
 * grid's list, build the chart and fill its measuring list, then hide or disable controls the user
 * has no right for. Start and Stop save a named measuring through the controller and keep the
 * chart's start time and measuring list in step. Each grid's context menu acts on the item of the
 * first selected cell.
 */
using VeldaDor;
using VeldaDor.Interfaces;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using ModbusServiceConfig;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit;

namespace BlueVIS_GUI
{
    /// <summary>
    /// DetailView
    /// </summary>
    public partial class DetailView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// One logger for all instances, resolved once from the logging service provider when the
        /// class is first used.
        /// </summary>
        private static ILog<DetailView> Log { get; } = LogProvider.GetLogger().GetService<ILog<DetailView>>();

        /// <summary>
        /// Group being shown, set by Initialize; the start/stop and context handlers pass its ID to
        /// the controller.
        /// </summary>
        private BlueVIS_Middleware.Group _group;
        /// <summary>
        /// Full per-position sensor lists filled by addSensors; the chart is built from all four of
        /// them.
        /// </summary>
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsIn;
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsMain;
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsOut;
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsSoft;

        /// <summary>
        /// Subsets holding only the sensors that are favorites in this group; a grid shows these
        /// until its toggle button swaps it to the full list.
        /// </summary>
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsInFavorite;
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsMainFavorite;
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsOutFavorite;
        private ObservableCollection<BlueVIS_Middleware.Sensor> _sensorsSoftFavorite;

        /// <summary>
        /// Favorite counts per position, only ever incremented by addSensors. Initialize reads them
        /// to decide whether a section needs its toggle button.
        /// </summary>
        private int countFavoritesIN;
        private int countFavoritesMAIN;
        private int countFavoritesOUT;
        private int countFavoritesSOFT;

        /// <summary>
        /// Chart built by CreateChart. Disposed and set to null by buttonEdit_Click before
        /// switching views, so it must not be used afterwards.
        /// </summary>
        private Chart _chart;

        /// <summary>
        /// -1 means no measuring is known. Initialize and buttonStart_Click overwrite it with an ID
        /// from the controller, and buttonStop_Click passes it back when closing a measuring.
        /// </summary>
        private int measuringID = -1;
        private string measuringName = "Measuring";

        /// <summary>
        /// Only builds the visual tree: no group, sensor lists, chart or bindings are set up.
        /// </summary>
        public DetailView()
        {
            InitializeComponent();
        }

        public DetailView(BlueVIS_Middleware.Group group)
        {
            // The converter is put into Resources before InitializeComponent, so it already exists
            // when the XAML is loaded; it is built with this group's ID.
            Resources.Add("myConverter", new ConverterIsFavoriteToFavorite(group.ID));
            InitializeComponent();
            Initialize(group);
        }

        private void Initialize(BlueVIS_Middleware.Group group)
        {
            _group = group;

            // One one-way binding to the group's Name, shared by both name labels, so a rename on
            // the group object shows in both.
            var binding = new Binding()
            {
                Mode = BindingMode.OneWay,
                Source = _group,
                Path = new PropertyPath("Name")
            };
            GroupName.SetBinding(ContentProperty, binding);
            GroupName1.SetBinding(ContentProperty, binding);

            // hide ID Column
            dataGridGasIn.AutoGeneratingColumn += DataGridSensors_AutoGeneratingColumn;
            dataGridGasOut.AutoGeneratingColumn += DataGridSensors_AutoGeneratingColumn;
            dataGridMainData.AutoGeneratingColumn += DataGridSensors_AutoGeneratingColumn;
            dataGridSoftSensor.AutoGeneratingColumn += DataGridSensors_AutoGeneratingColumn;

            // addSensors must run first: AddSensorsToGrid, the favorite-count checks and
            // CreateChart all read the collections and counters it fills.
            addSensors(_group);
            AddSensorsToGrid();



            // A section with no favorites would otherwise show an empty grid, so its toggle button
            // is collapsed and the grid shows the full list instead. Example: 3 entry sensors,
            // none favorite, gives countFavoritesIN 0, so dataGridGasIn gets all 3.
            if (countFavoritesIN < 1)
            {
                buttonIN.Visibility = Visibility.Collapsed;
                dataGridGasIn.ItemsSource = _sensorsIn;
            }
            if (countFavoritesOUT < 1)
            {
                buttonOUT.Visibility = Visibility.Collapsed;
                dataGridGasOut.ItemsSource = _sensorsOut;
            }
            if (countFavoritesMAIN < 1)
            {
                buttonMAIN.Visibility = Visibility.Collapsed;
                dataGridMainData.ItemsSource = _sensorsMain;
            }
            if (countFavoritesSOFT < 1)
            {
                buttonSOFT.Visibility = Visibility.Collapsed;
                dataGridSoftSensor.ItemsSource = _sensorsSoft;
            }

            // CreateChart must come before addMeasuringsToSelect, which writes into the chart's
            // select box.
            CreateChart();
            addMeasuringsToSelect();

            // The four grids pass wheel events up to their parents (see
            // DatagridPreviewMouseWheel).
            dataGridGasIn.PreviewMouseWheel += DatagridPreviewMouseWheel;
            dataGridGasOut.PreviewMouseWheel += DatagridPreviewMouseWheel;
            dataGridSoftSensor.PreviewMouseWheel += DatagridPreviewMouseWheel;
            dataGridMainData.PreviewMouseWheel += DatagridPreviewMouseWheel;

            // Without the GroupConfiguration right the edit button is both disabled and hidden.
            if (!BlueVIS_Middleware.ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.GroupConfiguration))
            {
                buttonEdit.IsEnabled = false;
                buttonEdit.Visibility = Visibility.Hidden;
            }

            // If the dictionary is empty, measuringID stays -1 and measuringName stays
            // "Measuring". If it has several pairs, the last one enumerated wins.
            Dictionary<int, string> sensorsMeasuring = BlueVIS_Middleware.ControllerMain.GetInstance().GetMeasuringFromGroup(_group, 0);
            foreach (int key in sensorsMeasuring.Keys)
            {
                measuringID = key;
                measuringName = sensorsMeasuring[key];
            }

            // Start/stop is hidden when the user lacks UseMeasuring or the group's Type is
            // "group". Otherwise the controls open in a state that matches whether a measuring ID
            // was found.
            if (!BlueVIS_Middleware.ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.UseMeasuring) || _group.Type == "group")
            {
                stackStartStop.Visibility = Visibility.Hidden;
            }
            else
            { 
                // No ID found: only Start can be used. An ID found: that measuring is treated as
                // running, so Start and the name box are locked and its name is shown.
                if (measuringID < 0)
                {
                    buttonStop.IsEnabled = false;
                }
                else
                {
                    buttonStart.IsEnabled = false;
                    textMeasuringName.IsEnabled = false;
                    textMeasuringName.Text = measuringName;
                }
            }

            // Each of the four grids must have a ContextMenu, since it is dereferenced here
            // without a check. Without the ExternApplications right all four menus are disabled
            // and collapsed.
            if (!BlueVIS_Middleware.ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.ExternApplications))
            {
                dataGridSoftSensor.ContextMenu.IsEnabled = false;
                dataGridSoftSensor.ContextMenu.Visibility = Visibility.Collapsed;
                dataGridGasIn.ContextMenu.IsEnabled = false;
                dataGridGasIn.ContextMenu.Visibility = Visibility.Collapsed;
                dataGridGasOut.ContextMenu.IsEnabled = false;
                dataGridGasOut.ContextMenu.Visibility = Visibility.Collapsed;
                dataGridMainData.ContextMenu.IsEnabled = false;
                dataGridMainData.ContextMenu.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Starts every grid on its favorites. Initialize then switches back any section whose
        /// favorite count is zero.
        /// </summary>
        private void AddSensorsToGrid()
        {
            dataGridGasIn.ItemsSource = _sensorsInFavorite;
            dataGridMainData.ItemsSource = _sensorsMainFavorite;
            dataGridGasOut.ItemsSource = _sensorsOutFavorite;
            dataGridSoftSensor.ItemsSource = _sensorsSoftFavorite;
        }

        /// <summary>
        /// Joins the four lists in the order entry, main, exit, soft. The chart gets a separate
        /// List, so later changes to the collections do not reach it through this list.
        /// </summary>
        private void CreateChart()
        {
            List<BlueVIS_Middleware.Sensor> sensors = new List<BlueVIS_Middleware.Sensor>();
            foreach (var sens in _sensorsIn)
            {
                sensors.Add(sens);
            }
            foreach (var sens in _sensorsMain)
            {
                sensors.Add(sens);
            }
            foreach (var sens in _sensorsOut)
            {
                sensors.Add(sens);
            }
            foreach (var sens in _sensorsSoft)
            {
                sensors.Add(sens);
            }
            // Only logs that a chart already exists. The old instance is replaced without being
            // disposed here.
            if (_chart != null)
            {
                Log.Debug("# _chart != null");
            }
            _chart = new Chart(sensors, _group, offset);
            ChartPanel.Content = _chart;
            Log.Debug("#end");
        }

        /// <summary>
        /// Fills the chart's measuring select box with the controller's result for this group,
        /// queried with 1. Needs _chart, so it only works after CreateChart.
        /// </summary>
        private void addMeasuringsToSelect()
        {
            Dictionary<int, string> sensorsMeasuring = BlueVIS_Middleware.ControllerMain.GetInstance().GetMeasuringFromGroup(_group, 1);
            _chart.AddMeasuringListToSelectBox(sensorsMeasuring);
        }

        private void ResetSensor(BlueVIS_Middleware.Sensor sens)
        {
            BlueVIS_Middleware.ControllerMain.GetInstance().ResetSensor(sens);
        }

        /// <summary>
        /// Gets the sensor type through Sensorfunctions, built on testglobal, which
        /// Globalvars.Clone fills from the controller's GlobalVars. A CustomModbus sensor opens the
        /// MainForm context editor with the controller's own globals. Any other type opens a modal
        /// Config dialog with testglobal. Either way the main window's left content is rebuilt
        /// afterwards.
        /// </summary>
        private void OpenSensorConfiguration(BlueVIS_Middleware.Sensor sens)
        { 
            var testglobal = new Globalvars();
            var globals = BlueVIS_Middleware.ControllerMain.GetInstance().GlobalVars;
            Globalvars.Clone(globals, ref testglobal);
            var sensorfunctions = new Sensorfunctions(ref testglobal);
            if (sensorfunctions.FindSensor(sens.Name) == Sensorfunctions.SensortypeHw.CustomModbus)
            {
                var config = new ModbusServiceConfig.MainForm(ref globals);
                config.CustomContextEdit(sens.Name);
            }
            else
            {
                var ec = new ModbusServiceConfig.Config(ref testglobal, true, sens.Name);
                ec.ShowDialog();

            }
            // Runs after the editor returns (ShowDialog blocks in the Config branch), so the left
            // panel reflects what was just saved.
            MainWindow.GetInstance().CreateLeftContent();
        }

        #region EventHandling

        /// <summary>
        /// Every generated column gets a translated header. CurrentFavorite is shown read-only as
        /// "Favorite". OwnAxes and GroupAxes stay editable at width 75. ID, SensorSelf,
        /// AlertCleared, AlertAccepted and Color are cancelled, so no column is made for them. Any
        /// other property becomes read-only.
        /// </summary>
        private void DataGridSensors_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = Translation.translate(e.PropertyName);

            switch (e.PropertyName)
            {
                case "CurrentFavorite":
                    e.Column.Header = Translation.translate("Favorite");
                    e.Column.IsReadOnly = true;
                    break;
                case "OwnAxes":
                    e.Column.IsReadOnly = false;
                    e.Column.Width = 75;
                    break;
                case "GroupAxes":
                    e.Column.IsReadOnly = false;
                    e.Column.Width = 75;
                    break;
                case "ID":
                case "SensorSelf":
                case "AlertCleared":
                case "AlertAccepted":
                case "Color":
                    e.Cancel = true;
                    break;

                default:
                    e.Column.IsReadOnly = true;
                    break;
            }
        }
        /// <summary>
        /// sender must be a DataGridCell. A cell that is not already editing is focused and
        /// selected on the first press, so one click gets it ready rather than needing a separate
        /// click to select it.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataGridCell sen = sender as DataGridCell;
            if (!sen.IsEditing)
            {
                if (!sen.IsFocused)
                {
                    sen.Focus();
                }
                if (!sen.IsSelected)
                {
                    sen.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Sorts each sensor by its Position string. "entry", "exit" and "soft" go to their own
        /// lists; any other value, null included, goes to main. Example: a sensor with Position
        /// "exit" that is a favorite in this group lands in _sensorsOut and _sensorsOutFavorite and
        /// raises countFavoritesOUT by one.
        /// </summary>
        private void addSensors(BlueVIS_Middleware.Group group)
        {
            List<BlueVIS_Middleware.Sensor> sensorsAll = group.Sensors;

            _sensorsIn = new ObservableCollection<BlueVIS_Middleware.Sensor>();
            _sensorsMain = new ObservableCollection<BlueVIS_Middleware.Sensor>();
            _sensorsOut = new ObservableCollection<BlueVIS_Middleware.Sensor>();
            _sensorsSoft = new ObservableCollection<BlueVIS_Middleware.Sensor>();

            _sensorsInFavorite = new ObservableCollection<BlueVIS_Middleware.Sensor>();
            _sensorsMainFavorite = new ObservableCollection<BlueVIS_Middleware.Sensor>();
            _sensorsOutFavorite = new ObservableCollection<BlueVIS_Middleware.Sensor>();
            _sensorsSoftFavorite = new ObservableCollection<BlueVIS_Middleware.Sensor>();

            foreach (BlueVIS_Middleware.Sensor sen in sensorsAll)
            {
               // Tells each sensor which group it is shown in, before its favorite flag is queried
               // for that same group ID.
               sen.CurrentGroup(group.ID);
                switch (sen.Position)
                {
                    case "entry":
                        _sensorsIn.Add(sen);
                        if (sen.GetIsFavoriteInGroup(group.ID))
                        {
                            _sensorsInFavorite.Add(sen);
                            countFavoritesIN++;
                        }
                        break;
                    case "exit":
                        _sensorsOut.Add(sen);
                        if (sen.GetIsFavoriteInGroup(group.ID))
                        {
                            _sensorsOutFavorite.Add(sen);
                            countFavoritesOUT++;
                        }
                        break;
                    case "soft":
                        _sensorsSoft.Add(sen);
                        if (sen.GetIsFavoriteInGroup(group.ID))
                        {
                            _sensorsSoftFavorite.Add(sen);
                            countFavoritesSOFT++;
                        }
                        break;
                    default:
                        _sensorsMain.Add(sen);
                        if (sen.GetIsFavoriteInGroup(group.ID))
                        {
                            _sensorsMainFavorite.Add(sen);
                            countFavoritesMAIN++;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// The chart is disposed and dropped before the edit view takes over. backToGroupCallBack
        /// is handed over so the edit view can return to a new detail view of this group.
        /// </summary>
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            _chart.Dispose();
            _chart = null;

            MainWindow.GetInstance().MainWindow_SwitchToGroupEditSingleGroup(_group, backToGroupCallBack);
        }
        private void backToGroupCallBack()
        {
            MainWindow.GetInstance().MainWindow_SwitchToDetail(_group);
        }
        /// <summary>
        /// Needs a non-empty name. SaveMeasuring is called with ID -1 and true, and the returned ID
        /// is kept for Stop. The chart's from-time is set to now, and its time-button handler is
        /// run so the display takes the new range.
        /// </summary>
        private void buttonStart_Click(object sender, RoutedEventArgs e)
        {
            if (textMeasuringName.Text.Length > 0)
            {
                measuringID = BlueVIS_Middleware.ControllerMain.GetInstance().SaveMeasuring(textMeasuringName.Text, -1, _group.ID, true);
                buttonStart.IsEnabled = false;
                textMeasuringName.IsEnabled = false;
                buttonStop.IsEnabled = true;
                _chart.SetFromValueForMeasering(DateTime.Now);
                _chart.ButtonTime_Click(sender, e);
            }
            else
            {
                // Empty name: nothing is saved and the controls keep their state.
                MessageBox mb = new MessageBox("You have to fill in a name for this measuring", "Error");
                mb.ShowDialog();
            }
        }
        private void buttonOffset_Click(object sender, RoutedEventArgs e)
        {
            _chart.ButtonTime_Click(sender,e);
        }
        /// <summary>
        /// Saves the measuring under the stored measuringID with false and puts the returned ID and
        /// name into the chart's select box. The controls are then reset for a new measuring, and
        /// the chart's from-time is cleared and redrawn through its time-button handler.
        /// </summary>
        private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            int id = BlueVIS_Middleware.ControllerMain.GetInstance().SaveMeasuring(textMeasuringName.Text, measuringID, _group.ID, false);
            _chart.AddMeasuringToSelectBox(id, textMeasuringName.Text);
            buttonStart.IsEnabled = true;
            textMeasuringName.IsEnabled = true;
            textMeasuringName.Text = "";
            buttonStop.IsEnabled = false;
            _chart.SetFromValueForMeasering(null);
            _chart.ButtonTime_Click(sender, e);
        }
        
        /// <summary>
        /// The grid would otherwise use the wheel for its own scrolling. The event is marked
        /// handled and a new MouseWheel event with the same device, timestamp and delta is raised
        /// on the grid's parent, so the surrounding view scrolls instead. The parent must be a
        /// UIElement. The Handled check keeps the event from being passed on twice.
        /// </summary>
        private static void DatagridPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                e2.RoutedEvent = MouseWheelEvent;
                e2.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(e2);
            }
        }

        /// <summary>
        /// Which list the grid shows is decided by comparing ItemsSource by reference with the
        /// favorites collection. The full list shows label "less" and the favorites show "more", so
        /// each click flips both.
        /// </summary>
        private void buttonSOFT_Click(object sender, RoutedEventArgs e)
        {
            if (dataGridSoftSensor.ItemsSource == _sensorsSoftFavorite)
            {
                dataGridSoftSensor.ItemsSource = _sensorsSoft;
                labelSOFT.Content = "less";
            }
            else
            {
                dataGridSoftSensor.ItemsSource = _sensorsSoftFavorite;
                labelSOFT.Content = "more";
            }
        }

        private void buttonOUT_Click(object sender, RoutedEventArgs e)
        {
            if (dataGridGasOut.ItemsSource == _sensorsOutFavorite)
            {
                dataGridGasOut.ItemsSource = _sensorsOut;
                labelOUT.Content= "less";
            }
            else
            {
                dataGridGasOut.ItemsSource = _sensorsOutFavorite;
                labelOUT.Content = "more";
            }
        }

        private void buttonMAIN_Click(object sender, RoutedEventArgs e)
        {
            if (dataGridMainData.ItemsSource == _sensorsMainFavorite)
            {
                dataGridMainData.ItemsSource = _sensorsMain;
                labelMAIN.Content = "less";
            }
            else
            {
                dataGridMainData.ItemsSource = _sensorsMainFavorite;
                labelMAIN.Content = "more";
            }
        }

        private void buttonIN_Click(object sender, RoutedEventArgs e)
        {
            if (dataGridGasIn.ItemsSource == _sensorsInFavorite)
            {
                dataGridGasIn.ItemsSource = _sensorsIn;
                labelIN.Content = "less";
            }
            else
            {
                dataGridGasIn.ItemsSource = _sensorsInFavorite;
                labelIN.Content = "more";
            }
        }

        private void Context_Reset_Click(object sender, RoutedEventArgs e)
        {
            // The handlers rely on the menu item's Parent being a ContextMenu whose
            // PlacementTarget is a DataGrid, so the grid that opened the menu is found without
            // knowing which of the four it is.
            System.Windows.Controls.DataGrid datagrid = (System.Windows.Controls.DataGrid)((System.Windows.Controls.ContextMenu)((System.Windows.Controls.MenuItem)sender).Parent).PlacementTarget;
            // Does nothing when no cell is selected. Otherwise only the item of the first selected
            // cell is used.
            if (datagrid.SelectedCells.Count == 0)
                return;
            BlueVIS_Middleware.Sensor cur_sensor = (BlueVIS_Middleware.Sensor)datagrid.SelectedCells[0].Item;

            ResetSensor(cur_sensor);
        }

        private void Context_Configuration_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.DataGrid datagrid = (System.Windows.Controls.DataGrid)((System.Windows.Controls.ContextMenu)((System.Windows.Controls.MenuItem)sender).Parent).PlacementTarget;
            if (datagrid.SelectedCells.Count == 0)
                return;
            BlueVIS_Middleware.Sensor cur_sensor = (BlueVIS_Middleware.Sensor)datagrid.SelectedCells[0].Item;

            OpenSensorConfiguration(cur_sensor);
        }

        /// <summary>
        /// Searches the first NO_OF_FREMDSENSOREN entries of gFremdsensor in testglobal for one
        /// whose stName matches the sensor name and which is writeable; the first match wins. With
        /// no match no dialog opens.
        /// </summary>
        private void Context_Send_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.DataGrid dg = (System.Windows.Controls.DataGrid)((System.Windows.Controls.ContextMenu)((System.Windows.Controls.MenuItem)sender).Parent).PlacementTarget;
            if (dg.SelectedCells.Count == 0)
                return;
            BlueVIS_Middleware.Sensor sen = (BlueVIS_Middleware.Sensor)dg.SelectedCells[0].Item;
            var testglobal = new Globalvars();
            Globalvars.Clone(BlueVIS_Middleware.ControllerMain.GetInstance().GlobalVars, ref testglobal);

            int thisSensorPos = -1;
            for (int i = 0; i < testglobal.NO_OF_FREMDSENSOREN; i++)
            {
                if (sen.Name == testglobal.gFremdsensor[i].stName && testglobal.gFremdsensor[i].bWriteable)
                {
                    thisSensorPos = i;
                    break;
                }
            }

            if (thisSensorPos < 0)
                return;

            // MouseX is the cursor position relative to this control, while MouseY is converted to
            // screen coordinates through PointToScreen.
            var ws = new WriteSingleDialog
            {
                MouseX = Mouse.GetPosition(this).X,
                MouseY = _window.PointToScreen(Mouse.GetPosition(this)).Y,
                FremdSensor = testglobal.gFremdsensor[thisSensorPos]
            };
            // Show, not ShowDialog, so the write dialog does not block this view.
            ws.Show();
        }

        /// <summary>
        /// Opens or brings forward the QuickAccess window for the sensor. Sensorfunctions finds the
        /// QuickAccess entry, a Softsensor may be swapped for its loaded plugin, and the result
        /// must then be non-null and have a true State before any window is shown.
        /// </summary>
        private void Context_QuickAccess_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.DataGrid datagrid = ((System.Windows.Controls.DataGrid)((System.Windows.Controls.ContextMenu)((System.Windows.Controls.MenuItem)sender).Parent).PlacementTarget);
            if (datagrid.SelectedCells.Count == 0)
                return;
            BlueVIS_Middleware.Sensor cur_sensor = (BlueVIS_Middleware.Sensor)datagrid.SelectedCells[0].Item;
            Globalvars globals = BlueVIS_Middleware.ControllerMain.GetInstance().GlobalVars;
            var quickAccessResult = new Sensorfunctions(ref globals).FindQuickAccessSensor(cur_sensor.Name);
            IQuickAccess quickAccessPlugin = quickAccessResult.QuickAccess;

            // For a Softsensor the plugin named by stPlugin is loaded from its assembly. If it
            // implements IQuickAccess it gets the sensor's position from SearchSoft and the sensor
            // info, and it replaces the original object.
            if (quickAccessResult.Type == VeldaDor.Enumerations.QuickAccessType.Softsensor)
            {
                var soft = quickAccessPlugin as Softsensor;
                if (soft != null)
                {
                    try
                    {
                        var plugin = BlueVIS_Middleware.ControllerMain.GetInstance().GetPluginFromAssembly(soft.stPlugin).Instance;
                        if (plugin is IQuickAccess)
                        {
                            int thisSoftPos = Softsensor.SearchSoft(globals, cur_sensor.Name);
                            plugin.giSensor = thisSoftPos;
                            plugin.GetSensorinfo(ref soft);
                            quickAccessPlugin = plugin as IQuickAccess;
                        }
                    }
                    catch (Exception ex)
                    {
                        quickAccessPlugin = null;
                        Log.Information("Error loading plugin", ex);
                    }
                }
            }
            if (quickAccessPlugin == null)
            {
                System.Windows.MessageBox.Show("QuickAccess is not available for this sensor", "QuickAccess");
                return;
            }


            if (!quickAccessResult.State)
            {
                System.Windows.MessageBox.Show("QuickAccess is not available: State is not OK", "QuickAccess");
                return;
            }

            // If a window for this plugin is already open it is reused, and it is assumed to be a
            // WPF Window. It is restored if minimized and activated. Topmost is set to true and
            // back to false to bring it to the front without leaving it always on top.
            if (quickAccessPlugin.QuickAccessWindow != null &&
                quickAccessPlugin.QuickAccessWindow.IsOpen)
            {
                var wpfwindow = quickAccessPlugin.QuickAccessWindow as Window;

                if (wpfwindow.WindowState == WindowState.Minimized)
                {
                    wpfwindow.WindowState = WindowState.Normal;
                }

                wpfwindow.Activate();
                wpfwindow.Topmost = false;
                wpfwindow.Topmost = true;
                wpfwindow.Topmost = false;
                wpfwindow.Focus();
                return;
            }

            // A new window is owned by the application's main window and centered over it. Errors
            // while getting or showing it are logged and reported without ending the handler.
            IQuickAccessWindow quickaccesswindow = quickAccessPlugin.GetQuickAccessWindow(ref globals, cur_sensor.Name);
            if (quickaccesswindow != null)
            {
                try
                {
                    var window = quickaccesswindow.GetWindow();
                    window.Owner = Application.Current.MainWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Show();
                }
                catch (Exception ex)
                {
                    Log.Warning("Show QuickAccess - Error", ex);
                    System.Windows.MessageBox.Show("QuickAccess is not available: Window Error\r\nSee Log for more Information", "QuickAccess Error");
                }
            }
            else
            {
                System.Windows.MessageBox.Show("QuickAccess is not available for this sensor", "QuickAccess");
            }
        }
        #endregion
    }
}
