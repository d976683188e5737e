using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using BlueVIS_Middleware;
using System.Globalization;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Update logic of Overview.xaml
    /// </summary>
    public partial class Overview : UserControl
    {
        private List<Group> _groups;
        private List<Group> _fermenter;
        MainWindow _main = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="Overview"/> class.
        /// </summary>
        /// <param name="main">The main.</param>
        public Overview(MainWindow main)
        {
            _main = main;
            InitializeComponent();
            // Groups are added before the column binding is created; the binding only sets the
            // column count and does not depend on how many children exist.
            initGroups();
            createColumnBinding();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Overview"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public Overview(string type)
        {
            // This overload never assigns _main, so every GroupOverview2 built here receives a
            // null main window.
            InitializeComponent();
            initGroups();
            createColumnBinding();
        }


        /// <summary>
        /// make the display responsive
        /// </summary>
        public void createColumnBinding()
        {
            // OneWay is enough because the width only drives the column count; ConvertBack is
            // never reached through this binding.
            Binding myBinding = new Binding();
            myBinding.Mode = BindingMode.OneWay;
            myBinding.Source = this;
            // Each panel gets its own converter instance because fermenter and custom groups use
            // different minimum widths and default counts.
            myBinding.Converter = new columnWidthConverterOverview("fermenter");
            myBinding.Path = new PropertyPath("ActualWidth");
            // Columns follow the control's own ActualWidth, so every resize recomputes how many
            // overview tiles fit per row in each tab.
            OverviewPanelFermenter.SetBinding(UniformGrid.ColumnsProperty, myBinding);


            Binding myBinding1 = new Binding();
            myBinding1.Mode = BindingMode.OneWay;
            myBinding1.Source = this;
            myBinding1.Converter = new columnWidthConverterOverview("group");
            myBinding1.Path = new PropertyPath("ActualWidth");
            OverviewPanelGroup.SetBinding(UniformGrid.ColumnsProperty, myBinding1);
        }

        //### Methods

        /// <summary>
        /// Inits the groups.
        /// </summary>
        private void initGroups()
        {
            _groups = ControllerMain.GetInstance().GetGroups("group");

            foreach (Group g in _groups)
            {
                // One GroupOverview2 tile per group, in the order GetGroups returns them; an empty
                // list leaves the tab blank.
                OverviewPanelGroup.Children.Add(new GroupOverview2(g, _main));
            }

            _fermenter = ControllerMain.GetInstance().GetGroups("fermenter");
            foreach (Group g in _fermenter)
            {
                OverviewPanelFermenter.Children.Add(new GroupOverview2(g, _main));
            }
        }

        /// <summary>
        /// determines the width of an overview element 
        /// </summary>
        class columnWidthConverterOverview : IValueConverter
        {
            private readonly string _group_type;

            /// <summary>
            /// The type string selects which configuration values getMinWidthOverviewColumn and
            /// getDefaultColoumnCount return.
            /// </summary>
            public columnWidthConverterOverview(string group_type = "group")
            {
                _group_type = group_type;
            }
            
            
            /// <summary>
            /// Converts the specified value.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>object.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // ActualWidth is NaN before the first layout pass, so the configured default
                // column count is used until a real width arrives.
                if (double.IsNaN((double)value))
                {
                    return Configuration_GUI.getDefaultColoumnCount(_group_type);
                }
                else
                {
                    int widthGroup = Configuration_GUI.getMinWidthOverviewColumn(_group_type);

                    // Integer division floors the count: with a width of 950 and a minimum column
                    // width of 300, the grid gets 3 columns and each stays at least 300 wide.
                    int columnCount = (int)(((double)value) / widthGroup);
                    // A window narrower than one minimum column would give 0, which UniformGrid
                    // treats as automatic; clamping to 1 keeps a single column.
                    if (columnCount < 1)
                    {
                        return 1;
                    }
                    return columnCount;
                }
            }

            /// <summary>
            /// Converts the back.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            /// <returns>object.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (int)value * Configuration_GUI.widthFermenter;
            }
        }
    }
}
