using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using ModbusServiceConfig.CustomModbusSensor.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ModbusServiceConfig.CustomModbusSensor.Views;

/// <summary>
/// Interaktionslogik für MainView.xaml
/// </summary>
public partial class MainView : Window
{
    private readonly ICustomModbusData customModbusData;
    private ConfigHeader ConfigHeader { get; }

    public MainView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The data source has to be assigned before LoadCustomModbus runs, because the view model is
    /// built from it.
    /// </summary>
    public MainView(ICustomModbusData dataSource, ConfigHeader configHeader)
    {
        customModbusData = dataSource;
        InitializeComponent();
        ConfigHeader = configHeader;
        LoadCustomModbus();
    }

    /// <summary>
    /// This replaces the view model that the constructor already built, so the view model is
    /// created twice and any earlier state is dropped.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        LoadCustomModbus();
    }

    private void LoadCustomModbus()
    {
        var viewModel = new MainViewModel(ConfigHeader, customModbusData);
        DataContext = viewModel;
        // The view model cannot close the window itself, so it asks the view to close through this
        // event.
        viewModel.RequestClose += () =>
        {
            Close();
        };
        viewModel.RefreshTemplates();
        viewModel.SetStatus("Loading Complete", StatusLevel.Normal);
    }

    private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
        try
        {
            // Columns backed by a property descriptor are matched by property name. Other columns
            // are matched by their header text in the branch below.
            if (e.PropertyDescriptor is PropertyDescriptor temp)
            {
                // When DisplayName is null, the property name is used as the header instead.
                e.Column.Header = temp.DisplayName ?? temp.Name;
                switch (temp.Name)
                {
                    
                    //Hide unwanted Columns
                    case "WriteMode" :
                    case "OutSource":
                    case "OutValue":
                    case "WriteValueAvailable":
                    case "ColorValue":
                    case "HasChanges":
                        e.Cancel = true;
                        break;
                    case "ModbusValue":
                    case "ModbusResult":
                        e.Column.Width = DataGridLength.Auto;
                        e.Column.IsReadOnly = true;
                        break;
                    case "OutputSourceDisplay":
                        e.Column.IsReadOnly = true;
                        break;
                    case "Name":
                        break;
                    case "ModbusFunction":
                        break;
                    default:
                        e.Column.Width = DataGridLength.Auto;
                        break;
                }

                // Builds one tooltip that lists every ItemFunction value with its Description
                // attribute. Every enum member must carry that attribute, otherwise this throws.
                if (temp.Name == "ItemFunction")
                {
                    string description = "Information: ";
                    foreach (ItemFunction entry in Enum.GetValues(typeof(ItemFunction)))
                    {
                        var tempDesc = EnumHelper.GetAttributeOfType<DescriptionAttribute>(entry).Description;
                        // The name is left-aligned in 15 characters so that the descriptions line
                        // up in the tooltip.
                        var tempString = $"\r\n{entry,-15}: {tempDesc}";
                        description += tempString;
                    }

                    var headerStyle = new Style(typeof(DataGridCell));
                    headerStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, description));
                    e.Column.CellStyle = headerStyle;

                    var columnHeaderStyle = new Style(typeof(DataGridColumnHeader));
                    columnHeaderStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, description));
                    e.Column.HeaderStyle = columnHeaderStyle;
                }
            }
            else
            {
                Log.Debug($"Generating Column via Header {e.Column.Header}");

                switch (e.Column.Header as string)
                {
                    case "Channel Name":
                    case "Function":
                    case "Source":
                        break;
                    case "IsModbusChangeRegister":
                    case "Write Mode":
                    case "OutSource":
                    case "Write Value":
                    case "WriteValueAvailable":
                        e.Cancel = true;
                        break;
                    default:
                        e.Column.Width = DataGridLength.Auto;
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Information("Unexpected Exception", ex);
            throw;
        }
    }

    private void DataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
    {
        Console.WriteLine("RowEditEnding");
    }

    private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        try
        {
            // Values are pushed into the view model by hand here using the column's
            // SortMemberPath. This assumes that path matches a property name on ChannelViewModel.
            var channelModel = e.Row.DataContext as ChannelViewModel;

            var prop = e.Column.SortMemberPath;

            if (e.EditingElement is TextBox tb)
            {
                SetValue(channelModel, prop, tb.Text);
            }
            else if (e.EditingElement is ComboBox cb)
            {
                // Null is passed when nothing is selected; SetValue then leaves a value type as it
                // was.
                SetValue(channelModel, prop, cb.SelectedItem);
            }
            else if (e.EditingElement is CheckBox cbx)
            {
                SetValue(channelModel, prop, cbx.IsChecked);
            }
        }
        catch (Exception ex)
        {
            Log.Information("Unexpected Exception", ex);
            throw;
        }
    }


    /// <summary>
    /// Sets a property on the given object to the value specified. This method also
    /// handles Nullable types correctly.
    /// </summary>
    /// <param name="inputObject">The object who's property should be set</param>
    /// <param name="propertyName">The name of the property to set</param>
    /// <param name="propertyVal">The value to set the property to</param>
    public static void SetValue(object inputObject, string propertyName, object propertyVal)
    {
        //find out the type
        PropertyInfo prop = inputObject.GetType().GetProperty(propertyName);

        // GetProperty returns null when the name does not match, and the access here then throws.
        Type propertyType = prop.PropertyType;

        // Convert.ChangeType cannot target Nullable<T>, so the conversion is done to T instead; a
        // bool? from the CheckBox is converted to bool this way, and null stays null.
        var targetType = IsNullableType(propertyType) ? Nullable.GetUnderlyingType(propertyType) : propertyType;

        // Uses the current culture, so a text value such as "1,5" parses differently depending on
        // the locale. A value that does not convert (an emptied or non-numeric cell, or nothing
        // chosen for a value type) leaves the property as it was.
        try
        {
            propertyVal = propertyVal == null && IsNullableType(propertyType) ? null : Convert.ChangeType(propertyVal, targetType);
        }
        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
        {
            return;
        }

        //set the value
        prop.SetValue(inputObject, propertyVal, null);

    }

    private static bool IsNullableType(Type type)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
    }

    private static ILog<MainView> Log { get; } = LogProvider.GetLogger().GetService<ILog<MainView>>();
}
