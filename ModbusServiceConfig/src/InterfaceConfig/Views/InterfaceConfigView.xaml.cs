/*
 * Code-behind for the interface configuration window. On the Loaded event it builds an
 * InterfaceConfigViewModel from the configuration data passed to the constructor and makes it the
 * DataContext. It closes the window when the view model raises RequestClose.
 */
using System.Windows;

using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

using ModbusServiceConfig.InterfaceConfig.ViewModels;

namespace ModbusServiceConfig.InterfaceConfig.Views
{
    /// <summary>
    /// Interaktionslogik für InterfaceConfigView.xaml
    /// </summary>
    public partial class InterfaceConfigView : Window
    {
        public IComInterfaceConfigData ConfigData { get; }


        /// <summary>
        /// With this constructor ConfigData stays null, so the view model built on load receives
        /// null.
        /// </summary>
        public InterfaceConfigView()
        {
            InitializeComponent();
        }

        public InterfaceConfigView(IComInterfaceConfigData configData)
        {
            InitializeComponent();
            ConfigData = configData;
        }

        private static ILog<InterfaceConfigView> Log { get; } = LogProvider.GetLogger().GetService<ILog<InterfaceConfigView>>();


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadComInterfaces();
            Log.Debug($"ComInterface Config loaded");
        }

        private void LoadComInterfaces()
        {
            Log.Debug("Create new InterfaceConfig");
            var viewModel = new InterfaceConfigViewModel(ConfigData);
            DataContext = viewModel;
            viewModel.RequestClose += () => Close();
        }
    }
}
