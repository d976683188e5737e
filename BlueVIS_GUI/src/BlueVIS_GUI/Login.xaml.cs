/*
 * Login screen: the login button checks the typed credentials with ControllerMain, then either
 * switches the main window to the fermenter overview or shows a modal error. Exit asks for
 * confirmation, then shuts down the controller before closing the main window.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Timers;

using Label = System.Windows.Controls.Label;

using BlueVIS_Middleware;

namespace BlueVIS_GUI
{
  /// <summary>
  /// Interaction logic for Login.xaml
  /// </summary>
  public partial class Login : System.Windows.Controls.UserControl
  {
    private MainWindow _main;

    public Login(MainWindow main)
    {
      this._main = main;

      InitializeComponent();
    }

    private void buttonLogin_Click(object sender, RoutedEventArgs e)
    {
      String user = textBoxUserName.Text;
      String password = passwordBox.Password;

      // The password is passed to UserLogIn unchanged; a false result leaves the entered values in
      // the fields.
      if (ControllerMain.GetInstance().UserLogIn(user, password))
      {
        _main.MainWindow_SwitchToOverviewSingle("fermenter");
      }
      else
      {
        MessageBox messageBox = new MessageBox("Username and/or Password wrong!", "Login error");
        messageBox.ShowDialog();
      }
    }

    private void buttonExit_Click(object sender, RoutedEventArgs e)
    {

      QuestionBox questionBox = new QuestionBox("Do you really want to exit ?", "Exit");
      questionBox.ShowDialog();
      
      // DialogResult is a nullable bool, so a dialog closed without a choice (null) counts as no.
      if (questionBox.DialogResult == true)
      {
        // Shutdown runs before Close, while the window still exists.
        ControllerMain.GetInstance().GracefulShutDown();
        _main.Close();
      }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Puts keyboard focus in the user name field once the control is shown.
      textBoxUserName.Focus();
    }
  }
}
