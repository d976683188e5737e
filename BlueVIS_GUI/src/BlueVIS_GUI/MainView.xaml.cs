using System.Windows.Controls;

namespace BlueVIS_GUI
{
  /// <summary>
  /// Interaction logic for MainView.xaml
  /// </summary>
  public partial class MainView : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Only loads the XAML layout; its buttons have no click handlers.
    /// </summary>
    public MainView()
    {
      InitializeComponent();
    }
  }
}
