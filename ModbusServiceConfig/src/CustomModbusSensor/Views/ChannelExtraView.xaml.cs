/*
 * Code-behind that only loads the control's XAML layout via InitializeComponent.
 */
using System.Windows.Controls;
using EvteRexLogger;
namespace ModbusServiceConfig.CustomModbusSensor.Views;

public partial class ChannelExtraView : UserControl
{
	public ChannelExtraView()
    {
        InitializeComponent();
    }
}
