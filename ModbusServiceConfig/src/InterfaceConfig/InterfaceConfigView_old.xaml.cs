/*
 * Code-behind for a WPF window whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;

namespace ModbusServiceConfig.InterfaceConfig
{
    /// <summary>
    /// Interaktionslogik für InterfaceConfigView_old.xaml
    /// </summary>
    public partial class InterfaceConfigView_old : Window
    {
        public InterfaceConfigView_old()
        {
            InitializeComponent();
        }
    }
}
