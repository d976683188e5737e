/*
 * Splash window that runs App.Current.ApplicationInitialize asynchronously while it shows progress
 * from a ProgressState. When the window loads, it binds the bar and the percentage text and then
 * starts the delegate with BeginInvoke. The completion callback closes the window on success. On
 * failure it shows the error label, hides the bar and gives the window a normal border. The
 * callback is queued through the Dispatcher because it runs off the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using BlueVIS_Middleware;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace BlueVIS_GUI
{
    public partial class Splash : Window
    {
        private static ILog<ControllerMain> Log { get; } = LogProvider.GetLogger().GetService<ILog<ControllerMain>>();
        private readonly ProgressState _progressState;

        public Splash()
        {
            try
            {
                _progressState = new ProgressState();
                InitializeComponent();
                DwmDropShadow.DropShadowToWindow(this);
                Loaded += Splash_Loaded;
            }
            catch (Exception e)
            {
                // An exception here is only logged, so any steps after the failing one, such as
                // attaching the Loaded handler, are skipped.
                Log.Warning("Error in Splash", e);
            }
        }

        private void Splash_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                progBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, _progressState.getProgressDoubleBinding());
                percentText.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, _progressState.getProgressTextBinding());

                // result is declared first so that the callback can capture it for EndInvoke.
                // EndInvoke rethrows any exception from the initialization delegate into the catch
                // below.
                IAsyncResult result = null;
                result = App.Current.ApplicationInitialize.BeginInvoke(this, ar =>
                {
                    try
                    {
                        App.Current.ApplicationInitialize.EndInvoke(result);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            this.Close();
                        }));
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Error during initializing GUI", ex);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            labelError.Visibility = Visibility.Visible;
                            progBar.Visibility = Visibility.Hidden;
                            this.WindowStyle = WindowStyle.SingleBorderWindow;
                        }));
                    }
                }, null);
            }
            catch (Exception ex)
            {
                Log.Warning("Error during initializing GUI", ex);
                this.labelError.Visibility = Visibility.Visible;
                this.progBar.Visibility = Visibility.Hidden;
            }
        }

        public void SetProgress(double progress)
        {
            // The update is queued to the UI dispatcher, so a worker thread can call this method.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.progBar.Value = progress;
            }));
        }


        public ProgressState GetProgStateObject()
        {
            return _progressState;
        }
    }
}
