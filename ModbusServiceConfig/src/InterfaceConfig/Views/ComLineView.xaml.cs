/*
 * Code-behind for a WPF user control that only calls InitializeComponent to load its XAML layout.
 */
using System.Windows.Controls;

namespace ModbusServiceConfig.InterfaceConfig.Views
{
    /// <summary>
    /// Interaktionslogik für ComLineView.xaml
    /// </summary>
    public partial class ComLineView : UserControl
    {

        public ComLineView()
        {
            InitializeComponent();
        }
    }
}
