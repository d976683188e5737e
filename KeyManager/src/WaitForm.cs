/*
 * A modal progress dialog that closes itself after a set interval. ShowDialog(int) resets the bar,
 * sets the main timer to the interval, starts both timers and blocks. The one-second timer moves
 * the bar by the share of time elapsed, and the main timer's tick stops both timers and closes the
 * dialog.
 */
using System;
using System.Windows.Forms;

using EvteRexLogger;

using Microsoft.Extensions.DependencyInjection;

namespace KeyManager
{
  public partial class WaitForm:Form
  {

    private static ILog<WaitForm> Log { get; } = LogProvider.GetLogger()
        .GetService<ILog<WaitForm>>();

    public WaitForm()
    {
      InitializeComponent();
    }

    private int timeElapsed = 0;

    public void Reset()
    {
      Stop();
      progressBar.Value = 0;
      timeElapsed = 0;
    }
    public void Start()
    {
      mainTimer.Start();
      secondTimer.Start();
    }
    public void Stop()
    {
      mainTimer.Stop();
      secondTimer.Stop();
    }

    public void ShowDialog(int timeout)
    {
      Reset();
      mainTimer.Interval = timeout;
      Start();
      ShowDialog();
    }

    private void MainTimerTick(object sender, EventArgs e)
    {
      Log.Debug("Main timer calling");
      Stop();
      Close();
    }

    private void SecondTimerTick(object sender, EventArgs e)
    {
      Log.Debug("Second timer calling");
      timeElapsed += secondTimer.Interval;

      try
      {
        // With a timeout of 5000, the value after 2000 ms is 2000*100/5000 = 40.
        progressBar.Value = timeElapsed * 100 / mainTimer.Interval;
      }
      catch (ArgumentOutOfRangeException ex)
      {
        // A value above the bar's range is clamped to its maximum.
        progressBar.Value = progressBar.Maximum;
        Log.Warning("Error in SecondTimerTick", ex);
      }
      catch (Exception ex)
      {
        Log.Warning("Unexpected Exception", ex);
      }
    }

  }
}
