/*
 * Hosts the application shell: a right-hand scroll view showing one page at a time, a left-side
 * menu, a top menu of group tabs and a collapsible alert grid. Navigation goes through the
 * MainWindow_SwitchTo methods. Each one runs under a wait cursor, replaces the page in
 * RightSideScrollView and records its kind in rightContentType. Most of them also rebuild the left
 * menu and set or clear ControllerMain's ActionToDoAfterChangesFromBottom callback. The window
 * starts on the login page with the top menu hidden. The overview opens only once sensors exist
 * and otherwise falls back to configuration. OverviewReloader lets ControllerMain call
 * RefreshOverview, and closing asks for confirmation before shutting the controller down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BlueVIS_Middleware;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using EvteRexLogger;

namespace BlueVIS_GUI
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Current page controls. They are kept alongside RightSideScrollView.Content and
        /// LeftSideMenu.Content, which are set to the same objects.
        /// </summary>
        private object rightContent, leftContent;
        private static ILog<MainWindow> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<MainWindow>>();
        /// <summary>
        /// Tag naming the page on the right. RefreshOverview compares it with "OverviewSingle". It
        /// stays empty until the first switch method runs, because the constructor's login page
        /// does not set it.
        /// </summary>
        private string rightContentType = "";
        /// <summary>
        /// Tab items for the top menu, rebuilt on every overview switch and copied into topNav_left
        /// by AddContentToTopMenu.
        /// </summary>
        private readonly List<TopMenuItem> topMenuContent = new List<TopMenuItem>();
        /// <summary>
        /// Adapter that subclasses ControllerMain.ViewReloader so the controller can ask this
        /// window to refresh. A null window turns ReloadView into a no-op.
        /// </summary>
        public class OverviewReloader : ControllerMain.ViewReloader
        {
            private readonly MainWindow mainWindow;
            public OverviewReloader(MainWindow mainwindow)
            {
                mainWindow = mainwindow;
            }
            public override void ReloadView()
            {
                mainWindow?.RefreshOverview();
            }
        }

        /// <summary>
        /// Taken from the controller in the constructor. It supplies the alert grid rows and the
        /// value bound to the alert button's background.
        /// </summary>
        private readonly AlertCollection alertCollection;
        /// <summary>
        /// Set by the constructor to the most recently created window and returned by GetInstance.
        /// </summary>
        private static MainWindow mainWindow;

        public MainWindow()
        {
            // Make sure to pass the key before anything else
            SciChart.Charting.Visuals.SciChartSurface.SetRuntimeLicenseKey(@"<LicenseContract>
                  <Customer>Example Customer</Customer>
                  <OrderId>ORDER-ID-PLACEHOLDER</OrderId>
                  <LicenseCount>1</LicenseCount>
                  <IsTrialLicense>false</IsTrialLicense>
                  <SupportExpires>03/03/2017 00:00:00</SupportExpires>
                  <ProductCode>SC-WPF-2D-PRO</ProductCode>
                  <KeyCode>SCICHART-KEYCODE-PLACEHOLDER</KeyCode>
                </LicenseContract>");
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();

            // Must be assigned before CreateAlertGrid, which binds the grid and the alert button
            // to it.
            alertCollection = ControllerMain.GetInstance().AlertCollection;
            rightContent = null;
            rightContent = new Login(this);
            RightSideScrollView.Content = null;
            RightSideScrollView.Content = rightContent;
            mainWindow = this;
            mainWindow.Closing += MainWindow_Closing;

            // The top menu stays hidden on the login page until an overview is shown.
            topMenu.Visibility = Visibility.Hidden;
            CreateAlertGrid();
            this.gridAlert.Visibility = Visibility.Collapsed;

            if (ControllerMain.GetInstance().UserHasRight(Rights.ListOfRights.OwnUserConfiguration))
            {
                this.buttonUser.IsEnabled = false;
            }
            else { this.buttonUser.IsEnabled = true; }
        }


        /// <summary>
        /// Creates a window only when none has been constructed yet. Because the constructor stores
        /// itself here, a window created directly with new also becomes the returned instance.
        /// </summary>
        public static MainWindow GetInstance()
        {
            if (mainWindow == null)
            {
                mainWindow = new MainWindow();
            }

            return mainWindow;
        }

        private void CreateAlertGrid()
        {
            this.dataGridAlerts.ItemsSource = this.alertCollection.GetAlertList();

            this.dataGridAlerts.AutoGeneratingColumn += DataGridAlerts_AutogeneratingColumn;

            // Ties the alert button's background to AlertActive on the collection, so the button's
            // color follows the alert state without explicit updates.
            var labelAlertBinding = new Binding()
            {
                Path = new PropertyPath("AlertActive"),
                Source = alertCollection,
                Converter = new ConverterBoolToBackground("#FFE61313", "#00000000", true)
            };

            this.btnAlert.SetBinding(BackgroundProperty, labelAlertBinding);
        }

        /// <summary>
        /// Shapes the columns generated from the alert properties. Sensor and AffectedSensor are
        /// dropped by cancelling them, Label is headed "Sensor - Element", and every other column
        /// uses its translated property name as header. Cleared and Accepted become read-only
        /// unless the user holds the AlertClear or AlertAccept right. Time and other columns size
        /// to their cells (others at least 75 wide); Unit, Cleared and Accepted size to their
        /// headers, and Unit is at least 50 wide.
        /// </summary>
        private void DataGridAlerts_AutogeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Sensor":
                    e.Cancel = true;
                    break;

                case "Label":
                    e.Column.Header = Translation.translate("Sensor - Element");
                    break;

                case "AffectedSensor":
                    e.Cancel = true;
                    break;

                case "Time":
                    e.Column.Header = Translation.translate(e.PropertyName);
                    e.Column.Width = DataGridLength.SizeToCells;
                    break;

                case "Unit":
                    e.Column.Header = Translation.translate(e.PropertyName);
                    e.Column.Width = DataGridLength.SizeToHeader;
                    e.Column.MinWidth = 50;
                    break;

                case "Cleared":
                    e.Column.Header = Translation.translate(e.PropertyName);
                    e.Column.Width = DataGridLength.SizeToHeader;

                    if (!ControllerMain.GetInstance().UserHasRight(Rights.ListOfRights.AlertClear))
                    {
                        e.Column.IsReadOnly = true;
                    }
                    break;

                case "Accepted":
                    e.Column.Header = Translation.translate(e.PropertyName);
                    e.Column.Width = DataGridLength.SizeToHeader;

                    if (!ControllerMain.GetInstance().UserHasRight(Rights.ListOfRights.AlertAccept))
                    {
                        e.Column.IsReadOnly = true;
                    }
                    break;

                default:
                    e.Column.Header = Translation.translate(e.PropertyName);
                    e.Column.Width = DataGridLength.SizeToCells;
                    e.Column.MinWidth = 75;
                    break;
            }
        }

        #region GUI eventhandler
        private void ButtonUser_Click(object sender, RoutedEventArgs e)
        {
            MainWindow_SwitchToUserAccountEdit(ControllerMain.GetInstance().CurrentUser);
        }

        /// <summary>
        /// Toggles the alert grid. On opening it reassigns ItemsSource, so the grid shows whatever
        /// list GetAlertList returns at that moment.
        /// </summary>
        private void ButtonAlert_Click(object sender, RoutedEventArgs e)
        {
            if (gridAlert.Visibility == Visibility.Collapsed)
            {
                this.dataGridAlerts.ItemsSource = this.alertCollection.GetAlertList();
                gridAlert.Visibility = Visibility.Visible;
            }
            else
            {
                gridAlert.Visibility = Visibility.Collapsed;
            }
        }

        private void ButtonLogout_Click(object sender, RoutedEventArgs e)
        {
            MainWindow_SwitchToLogin();
        }
        /// <summary>
        /// Only hides the alert grid; the window itself stays open.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            gridAlert.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// Confirms before the window closes. No sets Cancel and keeps the window open. Any other
        /// result shuts the controller down through GracefulShutDown and then logs the shutdown.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            const string messageBoxText = "Do you really want to close BlueVIS?";
            const string caption = "Close BlueVIS?";

            switch (System.Windows.MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning))
            {
                case MessageBoxResult.No:
                    e.Cancel = true;
                    break;
                default:
                    ControllerMain.GetInstance().GracefulShutDown();
                    Log.Information("Shutdown of Application: BlueVIS GUI");
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the overview only when it is the page showing. It always uses the "fermenter"
        /// tab, whichever tab was active before.
        /// </summary>
        internal void RefreshOverview()
        {
            if (rightContentType == "OverviewSingle")
            {
                MainWindow_SwitchToOverviewSingle("fermenter");
            }
        }

        internal void AddContentToTopMenu()
        {
            // Clearing first keeps repeated calls from adding the same items twice.
            topNav_left.Children.Clear();
            foreach (TopMenuItem content in topMenuContent)
            {
                topNav_left.Children.Add(content);
            }
        }

        #region switch between content types
        /// <summary>
        /// Hides the top menu, removes the left menu and clears the controller callback, so
        /// controller changes no longer re-render any page while the login page is shown.
        /// </summary>
        internal void MainWindow_SwitchToLogin()
        {
            using (new OverrideCursor(null))
            {
                topMenu.Visibility = Visibility.Hidden;
                rightContent = new Login(this);
                RightSideScrollView.Content = rightContent;
                rightContentType = "Login";
                leftContent = null;
                this.LeftSideMenu.Content = leftContent;
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;

            }
        }

        internal void MainWindow_SwitchToOverview()
        {
            MainWindow_SwitchToOverviewSingle("fermenter");
        }

        /// <summary>
        /// Expects groupType "fermenter" or "group". For example, "group" leaves the Fermenter tab
        /// unchecked, checks Custom Groups and registers SwitchToGroup. For any other string,
        /// Custom Groups is checked and neither callback branch runs, so the previous callback
        /// stays in place.
        /// </summary>
        internal void MainWindow_SwitchToOverviewSingle(string groupType)
        {
            using (new OverrideCursor(null))
            {
                // The overview is shown only when the controller has at least one sensor;
                // otherwise control drops through to the configuration page below.
                if (ControllerMain.GetInstance().Sensors.Count > 0)
                {
                    this.topMenu.Visibility = Visibility.Visible;
                    // The user button is shown and enabled only for users with the
                    // OwnUserConfiguration right.
                    if (ControllerMain.GetInstance().UserHasRight(Rights.ListOfRights.OwnUserConfiguration))
                    {
                        this.buttonUser.IsEnabled = true;
                        this.buttonUser.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.buttonUser.IsEnabled = false;
                        this.buttonUser.Visibility = Visibility.Hidden;
                    }
                    rightContent = new OverviewSingle(this, groupType);
                    RightSideScrollView.Content = rightContent;
                    rightContentType = "OverviewSingle";
                    CreateLeftContent();
                    topMenuContent.Clear();

                    bool checkstatus = false;
                    if (groupType == "fermenter")
                    {
                        checkstatus = true;
                    }
                    // Each tab calls back into this method with its own group type, so clicking a
                    // tab repeats the whole switch, including rebuilding these tabs.
                    topMenuContent.Add(
                        new TopMenuItem(
                            "Fermenter",
                            this.MainWindow_SwitchToOverviewSingle,
                            "fermenter",
                            checkstatus)
                    );
                    topMenuContent.Add(
                        new TopMenuItem(
                            "Custom Groups",
                            this.MainWindow_SwitchToOverviewSingle,
                            "group",
                            !checkstatus)
                    );
                    AddContentToTopMenu();


                    if (groupType == "group")
                    {
                        // Registers a re-render of the current tab, so changes reported by the
                        // controller redraw the same overview.
                        ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = SwitchToGroup;
                    }

                    if (groupType == "fermenter")
                    {
                        ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = SwitchToFermenter;
                    }
                    return;
                }

                // With no sensors the configuration page opens first, then one dialog appears. A
                // communication error shows the connection message and returns before the "no
                // sensors" message.
                MainWindow_SwitchToConfiguration();
                if (ControllerMain.GetInstance().CommunicationError)
                {
                    new MessageBox("Connection to service controller failed. Maybe you need to start the service controller.", "Warning").ShowDialog();
                    return;
                }
                new MessageBox("You need to configure at least one sensor.", "No Sensors configured").ShowDialog();
            }
        }

        void SwitchToFermenter()
        {
            MainWindow_SwitchToOverviewSingle("fermenter");
        }

        void SwitchToGroup()
        {
            MainWindow_SwitchToOverviewSingle("group");
        }

        /// <summary>
        /// Shows the detail page for one group. The callback is set to SwitchToDetailGroup, a
        /// non-null action that does nothing.
        /// </summary>
        internal void MainWindow_SwitchToDetail(Group group)
        {
            using (new OverrideCursor(null))
            {
                rightContent = null;
                rightContent = new DetailView(group);
                RightSideScrollView.Content = null;
                RightSideScrollView.Content = rightContent;
                rightContentType = "Detail";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = SwitchToDetailGroup;

            }
        }
        void SwitchToDetailGroup() { }

        /// <summary>
        /// Opens the configuration page and clears the controller callback.
        /// </summary>
        internal void MainWindow_SwitchToConfiguration()
        {
            using (new OverrideCursor(null))
            {
                rightContent = null;
                rightContent = new ConfigurationOverview();
                RightSideScrollView.Content = null;
                RightSideScrollView.Content = rightContent;
                rightContentType = "Detail";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;
            }
        }

        /// <summary>
        /// Opens the account editor for the given user. Its callback returns to the overview.
        /// </summary>
        internal void MainWindow_SwitchToUserAccountEdit(User user)
        {
            using (new OverrideCursor(null))
            {
                rightContent = new UserAccountEdit(user, this.MainWindow_SwitchToOverview);
                RightSideScrollView.Content = rightContent;
                rightContentType = "UserAccountEdit";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;
            }
        }

        /// <summary>
        /// Unlike the other switches, this does not touch ActionToDoAfterChangesFromBottom, so the
        /// callback set by the previous page stays active.
        /// </summary>
        internal void MainWindow_SwitchToGroupEditSingleGroup(Group group, Action callback)
        {
            using (new OverrideCursor(null))
            {
                rightContent = new CreateEditGroup(group, callback);
                RightSideScrollView.Content = rightContent;
                rightContentType = "CreateEditSingleGroup";
                CreateLeftContent();
            }
        }

        internal void MainWindow_SwitchToGroupConfiguration()
        {
            using (new OverrideCursor(null))
            {
                rightContent = new GroupConfigurationOverview();
                RightSideScrollView.Content = rightContent;
                rightContentType = "GroupConfigurationOverview";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;
            }
        }


        internal void MainWindow_SwitchToUserConfiguration()
        {
            using (new OverrideCursor(null))
            {
                rightContent = new UserConfigurationOverview();
                RightSideScrollView.Content = rightContent;
                rightContentType = "UserConfigurationOverview";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;
            }
        }

        /// <summary>
        /// Uses the same editor as MainWindow_SwitchToUserAccountEdit but returns to the user
        /// configuration list instead of the overview.
        /// </summary>
        internal void MainWindow_SwitchToUserConfigurationSingleUser(User user)
        {
            using (new OverrideCursor(null))
            {
                rightContent = new UserAccountEdit(user, this.MainWindow_SwitchToUserConfiguration);
                RightSideScrollView.Content = rightContent;
                rightContentType = "UserAccountEdit";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;
            }
        }

        internal void MainWindow_SwitchToRightConfiguration()
        {
            using (new OverrideCursor(null))
            {
                rightContent = new RightConfiguration();
                RightSideScrollView.Content = rightContent;
                rightContentType = "RightConfiguration";
                CreateLeftContent();
                ControllerMain.GetInstance().ActionToDoAfterChangesFromBottom = null;
            }
        }

        /// <summary>
        /// Creates a fresh LeftSideMenu on every call instead of reusing the previous one.
        /// </summary>
        internal void CreateLeftContent()
        {
            leftContent = null;
            leftContent = new LeftSideMenu(this);
            this.LeftSideMenu.Content = null;
            this.LeftSideMenu.Content = leftContent;
        }

        #endregion

        /// <summary>
        /// Scrolls by the raw wheel delta. For example, a Delta of 120 moves the vertical offset up
        /// by 120. Setting Handled stops the default scrolling from also being applied. Senders
        /// that are not a ScrollViewer are ignored.
        /// </summary>
        private void ScrollViewerOnPreviewMouseWheel(object sender, MouseWheelEventArgs mouseWheelEventArgs)
        {
            var eventArg = (MouseWheelEventArgs)mouseWheelEventArgs;
            var scv = sender as ScrollViewer;
            if (scv == null)
            {
                return;
            }
            scv.ScrollToVerticalOffset(scv.VerticalOffset - eventArg.Delta);
            eventArg.Handled = true;
        }


        /// <summary>
        /// On the first click, focuses and selects a cell that is not in edit mode. Cells already
        /// being edited are left alone.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell; //cast the sender to a DataGridCell
            if (!cell.IsEditing) //handle Datagridcell selection
            {
                //if the DataGridCell is not in edit mode
                if (!cell.IsFocused)
                {
                    cell.Focus(); //focus the DataGridCell
                }
                if (!cell.IsSelected)
                {
                    cell.IsSelected = true; //if the datagrid cell is not selected then select it
                }
            }
        }
    }
}
