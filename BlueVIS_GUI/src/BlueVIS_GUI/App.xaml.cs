/*
 * Runs the WPF application from a custom Main that sets the splash window as the startup page, and
 * offers an initialization callback to be invoked with that Splash. The callback gets the
 * middleware controller from the splash window's progress-state object, then queues creation and
 * display of the main window on the UI dispatcher. A failure while building the main window is
 * logged and shown in a dialog.
 */
using VeldaDor;
using EvteRexLogger;
using BlueVIS_Middleware;
using KeyManager;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows;
using System.Windows.Threading;

namespace BlueVIS_GUI
{
    public class App : global::System.Windows.Application
    {
        internal delegate void ApplicationInitializeDelegate(Splash splashWindow);
        internal ApplicationInitializeDelegate ApplicationInitialize = null;
         

        private static ILog<App> Log { get; } = LogProvider.GetLogger().GetService<ILog<App>>();

        public App()
        {
            // Turns on visual styles for WinForms controls in this process.
            System.Windows.Forms.Application.EnableVisualStyles();
            // Invoking the delegate with the splash window runs AppInitialize.
            this.ApplicationInitialize = new ApplicationInitializeDelegate(this.AppInitialize);
        }
        public static new App Current
        {
            get
            {
                // Is null when the running Application is not an App, because of the "as" cast.
                return Application.Current as App;
            }
        }

        /// <summary>
        /// BeginInvoke only queues the work, so this returns before the main window exists, and the
        /// window is then built on the dispatcher's thread.
        /// </summary>
        private void AppInitialize(Splash splashWindow)
        {
            // initialize Middleware
            ControllerMain ctlMain = ControllerMain.GetInstance(splashWindow.GetProgStateObject());

            // start gui in application thread ( important task for UI application )
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // start gui
                        try
                        {
                            this.MainWindow = new MainWindow();
                            MainWindow.Show();
                        }
                        catch (Exception ex)
                        {
                            Log.Warning("applicationInitialize() = > Error - 888888 - Error during initializing GUI", ex);
                            MessageBox msgBox = new MessageBox("Error during initializing GUI. \n More informations wil be found in log file.", "Error");
                            // The application shuts down only when the dialog result is true.
                            if (msgBox.ShowDialog().Value)
                            {
                                Application.Current.Shutdown();
                            }
                        }
                    }
                ));
        }   
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.17.0")]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("Splash.xaml", System.UriKind.Relative);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.17.0")]
        [global::System.STAThreadAttribute()]
        public static void Main()
        {
            // The constructor wires ApplicationInitialize, InitializeComponent points StartupUri
            // at Splash.xaml, and Run starts the dispatcher loop that opens it.
            App app = new BlueVIS_GUI.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
