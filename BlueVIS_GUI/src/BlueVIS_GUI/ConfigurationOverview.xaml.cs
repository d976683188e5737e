/*
 * Code-behind of the configuration overview page. The constructor asks ControllerMain whether the
 * current user has each of four rights and collapses and disables the matching button, or the
 * external applications grid, when the right is missing. The Modbus and key manager buttons open
 * modal forms that edit GlobalVars passed by ref and write the value back after the dialog closes.
 * The service controller and OPC buttons start external programs, showing and logging any error,
 * and the user, group and right buttons switch the main window to the matching configuration view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BlueVIS_Middleware;
using EvteRexLogger;
using System.IO;
using static BlueVIS_Middleware.Rights;
using Microsoft.Extensions.DependencyInjection;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Interaktionslogik für ConfigurationOverview.xaml
    /// </summary>
    public partial class ConfigurationOverview : UserControl
    {
        private static ILog<ConfigurationOverview> Log { get; } = LogProvider.GetLogger().GetService<ILog<ConfigurationOverview>>();

        public ConfigurationOverview()
        {
            InitializeComponent();
            
            // Each of the four checks passes -1 as the second argument; collapsing as well as
            // disabling removes the control from the layout so it takes no space.
            if (ControllerMain.GetInstance().UserHasRight(ListOfRights.UserConfiguration, -1) == false)
            {
                buttonUserConfig.IsEnabled = false;
                buttonUserConfig.Visibility = Visibility.Collapsed;
            }

            if (ControllerMain.GetInstance().UserHasRight(ListOfRights.GroupConfiguration, -1) == false)
            {
                buttonGroupConfig.IsEnabled = false;
                buttonGroupConfig.Visibility = Visibility.Collapsed;
            }

            if (ControllerMain.GetInstance().UserHasRight(ListOfRights.RightsRolesConfiguration, -1) == false)
            {
                buttonRightConfig.IsEnabled = false;
                buttonRightConfig.Visibility = Visibility.Collapsed;
            }

            if(ControllerMain.GetInstance().UserHasRight(ListOfRights.ExternApplications, -1) == false)
            {
                GridExternApps.IsEnabled = false;
                GridExternApps.Visibility = Visibility.Collapsed;
            }
        }

        private void ButtonModbusServiceConfig_Click(object sender, RoutedEventArgs e)
        {
            VeldaDor.Globalvars gl = ControllerMain.GetInstance().GlobalVars;
            // gl is passed by ref, so the form may replace it; the value is assigned back to
            // ControllerMain only after ShowDialog returns, and the form is disposed when the
            // using block ends.
            using (ModbusServiceConfig.MainForm ddForm = new ModbusServiceConfig.MainForm(ref gl))
            {
                ddForm.ShowDialog();
                ControllerMain.GetInstance().GlobalVars = gl;
            }
            // Runs after the dialog has closed and been disposed, so the left panel is built again
            // from the values stored above.
            MainWindow.GetInstance().CreateLeftContent();
        }
        private void ButtonKeyManager_Click(object sender, RoutedEventArgs e)
        {
            VeldaDor.Globalvars gl = ControllerMain.GetInstance().GlobalVars;
            using (KeyManager.KeyManagerForm kyForm = new KeyManager.KeyManagerForm(ref gl))
            {
                kyForm.ShowDialog();
                ControllerMain.GetInstance().GlobalVars = gl;
            }
        }

        private void ButtonServiceController_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // BaseDirectory is the folder of the running program; a missing file throws here
                // and is reported by the same catch as a failed start.
                string controllerPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\ServiceController.exe";
                if (!File.Exists(controllerPath))
                    throw new FileNotFoundException("ServiceController not found at " + controllerPath + "!");

                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = controllerPath,
                    CreateNoWindow = true
                };
                System.Diagnostics.Process.Start(start);
            }
            catch (Exception ex)
            {
                new MessageBox(ex.Message, "Error").ShowDialog();
                Log.Error(ex.Message, ex);
            }
        }

        private void ButtonOPCServers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = @"OPC_Server.msi",
                    CreateNoWindow = true
                };
                // Any exception from Process.Start is shown in a message box and logged rather
                // than passed on.
                System.Diagnostics.Process.Start(start);
            }
            catch (Exception ex)
            {
                new MessageBox(ex.Message, "Error").ShowDialog();
                Log.Error(ex.Message, ex);
            }
        }

        private void ButtonGroupConfig_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().MainWindow_SwitchToGroupConfiguration();
        }
        private void ButtonUserConfig_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().MainWindow_SwitchToUserConfiguration();
        }

        private void ButtonRightConfig_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.GetInstance().MainWindow_SwitchToRightConfiguration();
        }
    }
}
