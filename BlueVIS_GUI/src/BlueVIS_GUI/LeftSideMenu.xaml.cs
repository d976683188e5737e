/*
 * Builds the navigation column on the left: a fermenter list and a group list, each filled with
 * one LeftGroupButton per matching group from ControllerMain, and two tab buttons that switch
 * which list is visible. Each tab switch also recolors both tabs, using #FF000000 for the selected
 * tab and #FFACAAB3 for the other. Buttons forward navigation to the MainWindow passed in, and the
 * constructor hides the Configuration and Service buttons based on the logged-in user's rights.
 * The help button opens a PDF manual, and the service button opens a new numbered service tool
 * window on every click.
 */
using VeldaDor;
using BlueVIS_Middleware;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Label = System.Windows.Controls.Label;

namespace BlueVIS_GUI
{
  /// <summary>
  /// Interaction logic for LeftSideMenu.xaml
  /// </summary>
  public partial class LeftSideMenu : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// MainWindow that owns the view switching; the group buttons receive it as well.
    /// </summary>
    private readonly MainWindow _main;

    public LeftSideMenu(MainWindow main)
    {
      this._main = main;

      // InitializeComponent has to run before the init methods, because they use the named
      // controls from the XAML.
      this.InitializeComponent();

      this.InitTopMenu();

      this.InitFermenterMenu();

      // Starts with the groups panel hidden, so the fermenter list is the one shown first.
      this.LeftSideMiddle_Groups.Visibility = System.Windows.Visibility.Hidden;

      // The Configuration button stays visible when the user holds at least one of these four
      // rights; it is hidden only when all four are missing.
      if (!ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.GroupConfiguration) && !ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.ExternApplications) && !ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.RightsRolesConfiguration) && !ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.UserConfiguration)) { this.ButtonConfiguration.IsEnabled = false; this.ButtonConfiguration.Visibility = System.Windows.Visibility.Hidden; }
      if (!ControllerMain.GetInstance().UserHasRight(BlueVIS_Middleware.Rights.ListOfRights.ExternApplications)) { this.ButtonService.IsEnabled = false; this.ButtonService.Visibility = System.Windows.Visibility.Hidden; }
    }


    private void InitTopMenu()
    {
    }

    private void InitFermenterMenu()
    {
      // Each group lands in exactly one list by its Type, and any other Type is skipped. The tab
      // colors are set again for every matching group, so the type of the last matching group
      // decides which tab is highlighted. With no matching groups the colors from the XAML are
      // kept. Panel visibility is not changed here.
      foreach (BlueVIS_Middleware.Group group in ControllerMain.GetInstance().GetGroups())
      {
        if (group.Type == "fermenter")
        {
          this.LeftSideMiddleInner.Children.Add(new LeftGroupButton(group, this._main));
          this.labelFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
          this.buttonFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
          this.buttonFermenter.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");

          this.labelGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
          this.buttonGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
          this.buttonGroups.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
        }
        else if (group.Type == "group")
        {
          this.LeftSideMiddleInnerGroups.Children.Add(new LeftGroupButton(group, this._main));
          this.labelFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
          this.buttonFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
          this.buttonFermenter.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");

          this.labelGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
          this.buttonGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
          this.buttonGroups.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
        }
      }
    }

    private void ButtonOverview_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Overview opens the single-overview view with the fermenter type.
      this._main.MainWindow_SwitchToOverviewSingle("fermenter");
    }

    private void ButtonConfiguration_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      this._main.MainWindow_SwitchToConfiguration();
    }

    private void ButtonGroups_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // The panels are swapped with Hidden rather than Collapsed, so the hidden list keeps its
      // layout space.
      this.LeftSideMiddle.Visibility = System.Windows.Visibility.Hidden;
      this.LeftSideMiddle_Groups.Visibility = System.Windows.Visibility.Visible;
      this.labelFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
      this.buttonFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
      this.buttonFermenter.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");

      this.labelGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
      this.buttonGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
      this.buttonGroups.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
    }

    private void ButtonFermenter_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      this.LeftSideMiddle.Visibility = System.Windows.Visibility.Visible;
      this.LeftSideMiddle_Groups.Visibility = System.Windows.Visibility.Hidden;

      this.labelFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
      this.buttonFermenter.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");
      this.buttonFermenter.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FF000000");

      this.labelGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
      this.buttonGroups.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
      this.buttonGroups.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFACAAB3");
    }

    private void ButtonHelp_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // The path is built from the executable's folder, not the working directory. Process.Start
      // opens the PDF through the shell and throws Win32Exception if the file is missing.
      Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "documentation", "Manual_BlueVIS_Basic_V4_65_230703_002_EN.pdf"));
    }

    /// <summary>
    /// Numbers the service windows in their titles; it counts every click and is never reset, so
    /// the first window is "Sensor Service Tool 1", the next "... 2".
    /// </summary>
    private int serviceCounter = 0; 

    private void ButtonService_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      serviceCounter++;

      // A property cannot be passed by ref, so the global vars go through this local; a
      // reassignment made inside the form changes only the local, not ControllerMain's property.
      Globalvars globalVars = ControllerMain.GetInstance().GlobalVars;
      System.Windows.Forms.Form serviceForm = new ServiceTool.ServiceToolMainForm(ref globalVars);
      serviceForm.Text = $"Sensor Service Tool {serviceCounter}";
      // Show is not modal, so several service windows can be open at the same time.
      serviceForm.Show();
    }
  }
}
