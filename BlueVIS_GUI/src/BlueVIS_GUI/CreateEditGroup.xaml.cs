/*
 * Code-behind of the page that edits a group's name, members, favourites and per-group colours.
 * init wraps each candidate sensor in a GroupConfigSensor row and shows the rows in a DataGrid
 * whose columns are generated from the row properties. Edits change only the rows until Save,
 * which copies membership, favourite flags and colours onto the Group and its Sensors, saves the
 * group through ControllerMain and then calls the callback. Fermenter groups keep their sensor
 * list fixed and their name locked, and the context menu picks a colour for the selected row or
 * resets it to the sensor's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using BlueVIS_Middleware;
using System.ComponentModel;
using SciChart.Charting.Visuals.Axes;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Interaktionslogik für CreateEditGroup.xaml
    /// </summary>
    public partial class CreateEditGroup : UserControl
    {

        /// <summary>
        /// One DataGrid row: copies the sensor's display fields at construction and raises
        /// PropertyChanged per property so the grid shows edits. The copied strings are never
        /// written back to the Sensor; Save reads only InGroup, Favorite and Color.
        /// </summary>
        public class GroupConfigSensor : INotifyPropertyChanged 
        {
            private bool _InGroup;
            private Sensor _sensor;
            private bool _favInGroup;
            
            public event PropertyChangedEventHandler PropertyChanged;

            private string _Name = "";
            private string _Element = "";
            private string _Fermenter = "";
            private string _Unit = "";
            private string _SensorType = "";
            private string _Position = "";
            private string _color = "";

            public GroupConfigSensor(Sensor sens, bool inGroup = false, bool favInGroup = false, int gID =-1)
            {
                this._sensor = sens;
                this._Name = sens.Name;
                this._Element = sens.Element;
                this._Fermenter = sens.Fermenter;
                this._Unit = sens.Unit;
                this._SensorType = sens.SensorType;
                this._Position = sens.Position;
                this._InGroup = inGroup;
                this._favInGroup = favInGroup;
                // Colour of the sensor for group gID; the default gID of -1 is also what the reset
                // menu item passes.
                _color = sens.GetColor(gID, false);
            }

            public string Name
            {
                get { return _Name; }
                set
                {
                    this._Name = value;
                    changed("Name");
                }
            }
            public string Element
            {
                get { return _Element; }
                set
                {
                    this._Element = value;
                    changed("Element");
                }
            }
            public string Fermenter
            {
                get { return _Fermenter; }
                set
                {
                    this._Fermenter = value;
                    changed("Fermenter");
                }
            }
            public string Unit
            {
                get { return _Unit; }
                set
                {
                    this._Unit = value;
                    changed("Unit");
                }
            }
            public string SensorType
            {
                get { return _SensorType; }
                set
                {
                    this._SensorType = value;
                    changed("SensorType");
                }
            }
            public string Position
            {
                get { return _Position; }
                set
                {
                    this._Position = value;
                    changed("Position");
                }
            }

            public string Color
            {
                get { return _color; }
                set
                {
                    this._color = value;
                    changed("Color");
                }
            }

            public bool InGroup
            {
                get { return _InGroup; }
                set
                {
                    this._InGroup = value;
                    changed("InGroup");
                }
            }
            public bool Favorite
            {
                get { return _favInGroup; }
                set
                {
                    this._favInGroup = value;
                    changed("Favorite");
                }
            }

            public Sensor Sensor
            {
                get { return _sensor; }
                set
                {
                    this._sensor = value;
                    changed("Sensor");
                }
            }

            private void changed(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The group being edited; Save changes this object in place.
        /// </summary>
        Group _groupOriginal;
        Action _callback;
        Action<object> _callbackWithParam;
        object _param;

        List<GroupConfigSensor> _sensorsConfig;

        private string _GroupName = ""; 

        /// <summary>
        /// IDs of sensors reset to their default colour; Save stores "no" for these instead of the
        /// row colour, and choosing a colour with the picker takes the ID out again.
        /// </summary>
        List<int> defaultColorForSensor = new List<int>();



        public CreateEditGroup(Group group, Action<object> callBackWithParam, object param)
        {
            // The converter resource is added before InitializeComponent, so it is already in
            // Resources while the markup loads; the other constructor does not add it.
            this.Resources.Add("converterColor", new ConvertStringToColor());
            InitializeComponent();
            init(group, null, callBackWithParam, param);

        }

        public CreateEditGroup(Group group, Action callBack)
        {
            InitializeComponent();
            init(group, callBack, null, null);

          
        }
       
        
        private void init(Group group, Action callbackAction, Action<object> callBackWithParam, object param)
        {
            this._groupOriginal = group;
            this._callback = callbackAction;
            this._callbackWithParam = callBackWithParam;
            this._param = param;

            this._GroupName = group.Name;

            

            // Fermenter groups keep their name: the textbox is disabled before the binding is
            // attached.
            if(group.Type == "fermenter")
            {
                this.textBoxGroupName.IsEnabled = false;
            }

            // TextBox.Text binds two-way by default, so typing writes GroupName back when the box
            // loses focus; GroupName raises no change notification, so the box reads it only once,
            // here.
            Binding bindText = new Binding();
            bindText.Source = this;
            bindText.Path = new PropertyPath("GroupName");
            this.textBoxGroupName.SetBinding(TextBox.TextProperty, bindText);

           

            this.textBoxGroupType.Text = this._groupOriginal.Type;

            _sensorsConfig = new List<GroupConfigSensor>();

            // A fermenter group lists only its own sensors, so every row starts with InGroup true;
            // any other group lists all sensors known to ControllerMain and ticks the current
            // members, e.g. with 10 sensors of which 3 are members, 10 rows appear and 3 are
            // ticked.
            if(group.Type == "fermenter")
            {
                foreach(Sensor s in group.Sensors)
                {
                    GroupConfigSensor conf = new GroupConfigSensor(s, this._groupOriginal.Sensors.Contains(s),s.GetIsFavoriteInGroup(_groupOriginal.ID), _groupOriginal.ID);

                    this._sensorsConfig.Add(conf);
                }
            }
            else
            {
                foreach (Sensor s in ControllerMain.GetInstance().Sensors)
                {
                    GroupConfigSensor conf = new GroupConfigSensor(s, this._groupOriginal.Sensors.Contains(s), s.GetIsFavoriteInGroup(_groupOriginal.ID), _groupOriginal.ID);

                    _sensorsConfig.Add(conf);
                }
            }
            

            // The handler is attached before ItemsSource is set, since columns are generated when
            // the items arrive.
            dataGrid.AutoGeneratingColumn += data_AutoGeneratingColumn;
            dataGrid.ItemsSource = _sensorsConfig;
        }

        #region properties

        public string GroupName
        {
            get { return this._GroupName; }
            set
            {
                this._GroupName = value;
            }
        }
        #endregion

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.callCallBack();
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty name stops the save before anything on the group is changed.
            if(this._GroupName.Length < 1)
            {
                
                new MessageBox("You have to set a GroupName!", "Error").ShowDialog();
                return;
            }

            _groupOriginal.Name = this._GroupName;

            // Membership is added or removed only where the row differs from the group, so an
            // unchanged row leaves the list alone; favourite flags and colours are written for
            // every row, member or not.
            foreach(GroupConfigSensor conf in _sensorsConfig)
            {
                if(conf.InGroup == false && _groupOriginal.Sensors.Contains(conf.Sensor))
                {
                    _groupOriginal.Sensors.Remove(conf.Sensor);
                }
                if(conf.InGroup == true && !_groupOriginal.Sensors.Contains(conf.Sensor))
                {
                    _groupOriginal.Sensors.Add(conf.Sensor);
                }

                if(conf.Favorite == true)
                {
                    conf.Sensor.AddFavoriteGroup(_groupOriginal.ID);
                }
                else
                {
                    conf.Sensor.RemFavoriteGroup(_groupOriginal.ID);
                }

                if(!defaultColorForSensor.Contains(conf.Sensor.ID))
                {
                    conf.Sensor.SetColorForGroup(conf.Color.ToString(), _groupOriginal.ID);
                }
                else
                {
                    conf.Sensor.SetColorForGroup("no", _groupOriginal.ID);
                }
            }

          
           

            // Saved only after all rows are applied; control then goes back through the callback.
            ControllerMain.GetInstance().SaveUpdateGroup(_groupOriginal);

            this.callCallBack();
        }

        /// <summary>
        /// Picks the parameter callback whenever _param is set and the plain callback otherwise;
        /// Cancel and Save both end here.
        /// </summary>
        private void callCallBack()
        {
            if (_param != null)
            {
                _callbackWithParam(_param);
            }
            else
            {
                _callback();
            }
        }

        /// <summary>
        /// Headers go through Translation.translate on the property name. The Sensor column is
        /// dropped, InGroup is editable only for non-fermenter groups, Favorite is always editable,
        /// and Color and every other column are read-only, so colours change only through the
        /// context menu.
        /// </summary>
        private void data_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = Translation.translate(e.PropertyName);

            switch(e.PropertyName)
            {
                case "Sensor":
                    e.Cancel = true;
                    break;
                case "InGroup":
                    if(this._groupOriginal.Type == "fermenter")
                    {
                        e.Column.IsReadOnly = true;
                    }
                    else
                    {
                        e.Column.IsReadOnly = false;
                    }
                    break;
                case "Color":
                    e.Column.MinWidth = 100;
                    e.Column.IsReadOnly = true;
                    break;
                case "Favorite":
                    e.Column.IsReadOnly = false;
                    break;
                default:
                    e.Column.IsReadOnly = true;
                    break;
            }
        }

        //Kontextmenü
        //Auswahl eines Colors
        private void MenuItem_Click_selectColor(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            // The menu's PlacementTarget is the DataGrid it was opened on, which gives access to
            // the selected row.
            var grid = (DataGrid)((ContextMenu)menu.Parent).PlacementTarget;
            // Uses the first selected cell; with no selection nothing happens.
            if (grid.SelectedCells.Count == 0) return;
            var cell = grid.SelectedCells[0];
            var selectedObj = (GroupConfigSensor)cell.Item;

            // The picker gets the current colour and the row; once the dialog closes, the sensor
            // is no longer treated as using its default colour.
            new MyColorPicker(selectedObj.Color,selectedObj).ShowDialog();
            if(this.defaultColorForSensor.Contains(selectedObj.Sensor.ID))
            {
                this.defaultColorForSensor.Remove(selectedObj.Sensor.ID);
            }
        }

        //Kontextmenu
        //Auswahl Default color
        private void MenuItem_Click_setDefaultColor(object sender, RoutedEventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            var grid = (DataGrid)((ContextMenu)menu.Parent).PlacementTarget;
            if (grid.SelectedCells.Count == 0) return;
            var cell = grid.SelectedCells[0];
            var selectedObj = (GroupConfigSensor)cell.Item;

            // The default is the sensor's colour for group -1, lowercased, so the grid shows it;
            // the ID is recorded so that Save writes "no" rather than this text.
            selectedObj.Color = selectedObj.Sensor.GetColor(-1, false).ToLower();

            this.defaultColorForSensor.Add(selectedObj.Sensor.ID);
        }
    }
}
