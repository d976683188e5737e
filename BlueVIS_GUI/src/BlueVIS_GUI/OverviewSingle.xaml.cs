/*
 * Shows each group of one type that ControllerMain returns as a GroupOverview2 tile in a
 * UniformGrid whose column count follows the control's width. The constructor stores the group
 * type and the main window, builds the XAML tree, fills the panel, and then binds the grid's
 * Columns to this control's ActualWidth through the private converter. InitializeComponent must
 * run first because both later steps use OverviewPanelGroup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
    public partial class OverviewSingle : UserControl
    {
        private List<Group> _groups;
        private readonly MainWindow _main;
        private readonly string _grouptype;

        public OverviewSingle(MainWindow main, string groupType)
        {
            _grouptype = groupType;
            _main = main;
            InitializeComponent();
            initGroups();
            createColumnBinding();
        }

        //### Methods

        private void initGroups()
        {
            // The tiles are built once, here at construction, from this list.
            _groups = ControllerMain.GetInstance().GetGroups(_grouptype);


            foreach (Group g in _groups)
            {
                OverviewPanelGroup.Children.Add(new GroupOverview2(g, _main));
            }
        }


        public void createColumnBinding()
        {
            Binding myBinding1 = new Binding();
            myBinding1.Mode = BindingMode.OneWay;
            myBinding1.Source = this;
            myBinding1.Converter = new columnWidthConverterOverview(_grouptype);
            myBinding1.Path = new PropertyPath("ActualWidth");
            // The binding is one-way from ActualWidth, so the converter recomputes the column
            // count each time the control's width changes.
            OverviewPanelGroup.SetBinding(UniformGrid.ColumnsProperty, myBinding1);
        }

        private class columnWidthConverterOverview : IValueConverter
        {
            private readonly string _group_type;

            public columnWidthConverterOverview(string group_type = "group")
            {
                _group_type = group_type;
            }
            
            /// <summary>
            /// Converts to the necessary number of columns
            /// </summary>
            /// <param name="value">current <see cref="OverviewSingle"/> width </param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            public object Convert(object value, Type targetType, object parameter,
                CultureInfo culture)
            {
                // A NaN width falls back to the configured default column count for this group
                // type.
                if (double.IsNaN((double)value))
                {
                    return Configuration_GUI.getDefaultColoumnCount(_group_type);
                }
                
                int widthGroup = Configuration_GUI.getMinWidthOverviewColumn(_group_type);
                // The double division is truncated. For example, a width of 950 with a 300 minimum
                // column width gives 3.16, which becomes 3 columns. Any width below the minimum,
                // including 0, gives 0, and the next line raises that to 1.
                int columnCount = (int)((double)value / widthGroup);

                return columnCount >= 1 ? columnCount : 1;
            }

            public object ConvertBack(object value, Type targetType, object parameter,
                CultureInfo culture)
            {
                return (int)value * Configuration_GUI.widthFermenter;
            }
        }
    }
}
