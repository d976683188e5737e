/*
 * Modal please-wait dialog that closes itself after a given number of milliseconds while a
 * progress bar fills in one-second steps. ShowDialog(timeout) resets the bar, uses the timeout as
 * the closing timer's interval, starts both timers and blocks. The closing timer's first tick
 * stops both timers and closes the form.
 */
using System;
using System.Windows.Forms;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
namespace ModbusServiceConfig
{
public class WaitForm : Form {

    private static ILog<WaitForm> Log { get; } = LogProvider.GetLogger().GetService<ILog<WaitForm>>()!;


    // the milliseconds that passed since the progress bar started moving 
    private int timeElapsed;

    private System.ComponentModel.IContainer? components = null;
    private ProgressBar progressBar;
    private Label label1;
    private Timer mainTimer;
    private Timer secondTimer;

    public WaitForm()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Stops the timers first, so no tick from an earlier run changes the freshly cleared bar.
    /// </summary>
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
        // The timeout must be positive, because a timer interval below 1 is rejected.
        mainTimer.Interval = timeout;
        Start();
        ShowDialog();
    }
    private void MainTimerTick(object sender, EventArgs e)
    {
        Stop();
        Close();
    }
    private void SecondTimerTick(object sender, EventArgs e)
    {
        timeElapsed += secondTimer.Interval; // increment the time progressed
        try
        {
            // With a timeout of 5000, three ticks give 3000*100/5000 = 60%. Once the result passes
            // the bar maximum, the setter throws and the bar is pinned at full.
            progressBar.Value = (timeElapsed * 100) / mainTimer.Interval; // try to update the progress value in %
        }
        catch (ArgumentOutOfRangeException)
        {
            progressBar.Value = progressBar.Maximum;
        }
        catch (Exception ex)
        {
            Log.Warning("Unexpected Exception", ex);
            throw;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
        this.progressBar = new ProgressBar();
        this.label1 = new Label();
        this.mainTimer = new Timer(this.components);
        this.secondTimer = new Timer(this.components);
        this.SuspendLayout();
        // 
        // progressBar
        // 
        this.progressBar.Location = new System.Drawing.Point(16, 23);
        this.progressBar.Margin = new Padding(4, 4, 4, 4);
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new System.Drawing.Size(275, 28);
        this.progressBar.Step = 1;
        this.progressBar.Style = ProgressBarStyle.Continuous;
        this.progressBar.TabIndex = 0;
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(105, 65);
        this.label1.Margin = new Padding(4, 0, 4, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(86, 16);
        this.label1.TabIndex = 1;
        this.label1.Text = "Please wait...";
        // 
        // mainTimer
        // 
        this.mainTimer.Tick += new EventHandler(this.MainTimerTick);
        // 
        // secondTimer
        // 
        this.secondTimer.Interval = 1000;
        this.secondTimer.Tick += new EventHandler(this.SecondTimerTick);
        // 
        // WaitForm
        // 
        this.AutoScaleMode = AutoScaleMode.None;
        this.ClientSize = new System.Drawing.Size(307, 98);
        this.ControlBox = false;
        this.Controls.Add(this.label1);
        this.Controls.Add(this.progressBar);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        this.Margin = new Padding(4, 4, 4, 4);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WaitForm";
        this.SizeGripStyle = SizeGripStyle.Hide;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Processing";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
}
