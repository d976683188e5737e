/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace ModbusServiceConfig.InterfaceConfig.Views
{
    /// <summary>
    /// Interaktionslogik für ComInterfaceView.xaml
    /// </summary>
    public partial class ComInterfaceView : UserControl
    {
        public ComInterfaceView()
        {
            InitializeComponent();
        }
        
    }
}
