/*
 * Lets a user choose a local date-time range and a set of fermenter boxes plus an "unassigned"
 * box, then runs Exporter tasks that write CSV files, either through a save dialog or, in
 * auto-export mode, on a timer into a saved folder. ButtonExportClick validates the input, which
 * also sets From and To, and then PerformExport builds one Exporter per output file and starts
 * them together. Exporter events update shared progress under thisLock and reach the UI through
 * Invoke or BeginInvoke. When the last exporter finishes, the form reappears, Cts returns to null,
 * and auto runs save their date. Path, interval, fermenter list, activation state and last export
 * date persist in Properties.Settings.Default.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace BlueVisExport
{
    public partial class FormExportMenu : Form
    {
        /// <summary>
        /// Subfolder of the user's Personal folder, used as the auto-export destination when no
        /// path is saved.
        /// </summary>
        private const string DefaultExportFolderName = "BlueVisExport";

        public EventHandler<ExportStartedEventArgs> ExportStarted;
        public EventHandler<ExportFinishedEventArgs> ExportFinished;
        public EventHandler<ExportProgressChangedEventArgs> ExportProgressChanged;
        public EventHandler<CancelExportRequestEventArgs> CancelExportRequest;

        private static ILog<FormExportMenu> Log { get; } = LogProvider.GetLogger().GetService<ILog<FormExportMenu>>();

        /// <summary>
        /// Recomputed on every read from the current Personal folder path.
        /// </summary>
        private static string GetStandardExportFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DefaultExportFolderName);

        /// <summary>
        /// Mirrors the activation checkbox; the timer handler starts exports only while this is
        /// true.
        /// </summary>
        private bool UsesAutoExport { get; set; }

        /// <summary>
        /// Set by the constructor; it decides which panels ResizeForm shows, whether UpdateSettings
        /// loads anything, and whether minimizing hides the form to the tray.
        /// </summary>
        private bool AutoExportMode { get; set; }

        /// <summary>
        /// True from StartAutoExport until the last exporter finishes, so only timer or test runs
        /// record a LastAutoExport, never manual exports.
        /// </summary>
        private bool OnAutoExport { get; set; }

        /// <summary>
        /// DateTime.MinValue means no export is recorded; both the NextAutoExport setter and
        /// UpdateSettings test for it.
        /// </summary>
        DateTime LastAutoExport { get; set; }

        DateTime nextAutoExport;
        /// <summary>
        /// The setter also rewrites both labels, so LastAutoExport must be assigned before it to
        /// show the right "last" text. Math.Round uses banker's rounding: 2.5 hours ahead shows
        /// "next in 2 hours".
        /// </summary>
        DateTime NextAutoExport
        {
            get => nextAutoExport;
            set
            {
                nextAutoExport = value;
                double nextExportHours = Math.Round((nextAutoExport - DateTime.Now).TotalHours, 0);
                labelNextAutoExport.InvokeIfRequired(c => c.Text = $"next in {nextExportHours} hours");
                if (LastAutoExport > DateTime.MinValue)
                {
                    double lastExportHours = Math.Round((DateTime.Now - LastAutoExport).TotalHours, 0);
                    labelLastAutoExport.InvokeIfRequired(c => c.Text = $"last {lastExportHours} hours ago");
                }
                else
                {
                    labelLastAutoExport.InvokeIfRequired(c => c.Text = "No previous AutoExport detected");
                }
            }
        }

        /// <summary>
        /// The To value of the running auto export, today's midnight, which becomes LastAutoExport
        /// on completion, so the schedule stays anchored to midnight, not to the finish time.
        /// </summary>
        DateTime CurrentAutoExport { get; set; }

        public string AutoExportPath { get; set; }

        /// <summary>
        /// A new source is made for each export and set back to null when the last exporter
        /// finishes; non-null therefore means an export is running, and the timer will not start
        /// another.
        /// </summary>
        public CancellationTokenSource Cts { get; private set; }

        /// <summary>
        /// Stays true until Load completes, so the interval value that UpdateSettings writes does
        /// not trigger the ValueChanged reschedule and save.
        /// </summary>
        public bool IsLoading { get; set; } = true;
        /// <summary>
        /// Hooked up and started only when the activation checkbox becomes checked.
        /// </summary>
        private System.Timers.Timer AutoExportTimer { get; set; } = new System.Timers.Timer();
        /// <summary>
        /// In days; the designer limits the numeric control to 1 through 14.
        /// </summary>
        private int AutoExportInterval { get; set; } = 1;
        /// <summary>
        /// One entry per running exporter, removed as each finishes; it becomes empty only when all
        /// are done, which the finished handler treats as the end of the run.
        /// </summary>
        public Dictionary<Exporter, Task> TaskDictionary { get; private set; } = new Dictionary<Exporter, Task>();
        /// <summary>
        /// Last reported percent per exporter, merged by TaskProgress.Progress() into the value
        /// shown on the progress form.
        /// </summary>
        public Dictionary<Exporter, int> TaskProgress { get; private set; } = new Dictionary<Exporter, int>();
        /// <summary>
        /// Made once and reused for every export run.
        /// </summary>
        public FormExportProgress ExportProgressForm { get; private set; } = new FormExportProgress();
        public List<Fermenter> FermenterList { get; private set; }
        /// <summary>
        /// From and To are set by ValidateDates for manual exports and by StartAutoExport; the task
        /// lambdas read them when the tasks run.
        /// </summary>
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }
        /// <summary>
        /// Twelve fermenter boxes in order; each Tag holds the fermenter name compared with the
        /// database and the saved list.
        /// </summary>
        public List<CheckBox> CheckBoxList { get; private set; }
        /// <summary>
        /// Guards TaskDictionary and TaskProgress, which exporter events change.
        /// </summary>
        private readonly object thisLock = new object();

        public FormExportMenu(DateTime? from = null, DateTime? to = null, string fermenter = null, bool autoExportMode = false)
        {
            InitializeComponent();
            // A missing end defaults to one second after now, so the default range passes the
            // strict From < To check in ValidateDates.
            InitializeDateTimePicker(from ?? DateTime.Now, to ?? DateTime.Now.AddSeconds(1));
            InitializeCheckBoxes(fermenter);
            InitializeExportProgressForm();
            AutoExportMode = autoExportMode;
        }

        private void ButtonClearAllClick(object sender, EventArgs e)
        {
            SetCheckBoxes(false);
        }

        private void ButtonSelectAllClick(object sender, EventArgs e)
        {
            SetCheckBoxes(true);
        }

        private void InitializeDateTimePicker(DateTime from, DateTime to)
        {
            // Each pair of pickers gets the same value; ValidateDates later takes only the date
            // from one and only the time from the other.
            dateTimePickerStartDate.Value = from;
            dateTimePickerStartTime.Value = from;
            dateTimePickerEndDate.Value = to;
            dateTimePickerEndTime.Value = to;
        }

        /// <summary>
        /// Enables the boxes of the fermenters that the database knows and checks the one passed,
        /// or all of them when none is passed.
        /// </summary>
        private void InitializeCheckBoxes(string fermenter)
        {
            CheckBoxList = new List<CheckBox>() { checkBoxFermenter1, checkBoxFermenter2, checkBoxFermenter3, checkBoxFermenter4, checkBoxFermenter5, checkBoxFermenter6,
                checkBoxFermenter7, checkBoxFermenter8, checkBoxFermenter9, checkBoxFermenter10, checkBoxFermenter11, checkBoxFermenter12 };
            // The database is queried once per form construction; Contains compares against each
            // box's Tag string.
            var fermenters = new Database().GetFermenterList();
            foreach (var checkBox in CheckBoxList)
            {
                checkBox.Enabled = fermenters.Contains(checkBox.Tag.ToString());
                // Example: with fermenter "Fermenter03" known to the database, only box 3 ends up
                // checked; if the database lacks it, no box is checked.
                checkBox.Checked = checkBox.Enabled && (fermenter == null || fermenter.Equals(checkBox.Tag));
            }
        }

        private void InitializeExportProgressForm()
        {
            ExportProgressForm.CancelExportRequest += CancelExportRequestEventHandler;
        }

        /// <summary>
        /// Checks run in this order; a checked "unassigned" box passes the first two even with no
        /// fermenter enabled. ValidateDates also sets From and To, so it must run before From is
        /// used.
        /// </summary>
        private bool InputIsValid()
        {
            if (!CheckBoxList.IsEnabled()&&!checkBoxUnassigned.Checked)
            {
                MessageBox.Show("No fermenters available for export!", "BlueVis Export");
                return false;
            }
            if (!CheckBoxList.IsChecked() && !checkBoxUnassigned.Checked)
            {
                MessageBox.Show("At least one fermenter or 'unassigned' must be selected!", "BlueVis Export");
                return false;
            }
            if (!ValidateDates())
            {
                MessageBox.Show("The end date is before the start date!", "BlueVis Export");
                dateTimePickerStartDate.Focus();
                return false;
            }
            return true;
        }

        private void ButtonExportClick(object sender, EventArgs e)
        {
            if (InputIsValid())
            {
                // The suggested file name comes from From, which ValidateDates has just set.
                saveFileDialog.FileName = From.ToFilename() + ".csv";
                if(saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    PerformExport();
                }
            }
        }

        private void PerformExport()
        {
            // Hidden first; this method is also reached from the timer thread, hence
            // InvokeIfRequired.
            this.InvokeIfRequired(c => c.Hide());

            // Creates the folder of the chosen file; for auto exports that is AutoExportPath.
            Directory.CreateDirectory(Path.GetDirectoryName(saveFileDialog.FileName));

            Cts = new CancellationTokenSource();
            if (radioButtonSingleFile.Checked)
            {
                var exporter = new Exporter();
                exporter.ExportStarted += ExportStartedEventHandler;
                exporter.ExportFinished += ExportFinishedEventHandler;
                exporter.ExportProgressChanged += ExportProgressChangedEventHandler;
                var fermenterList = CheckBoxList.GetChecked();
                if (checkBoxUnassigned.Checked)
                {
                        // The name matches the "unassigned" box Tag.
                        fermenterList.Add(new Fermenter("unassigned"));
                }
                TaskDictionary.Add(exporter, new Task(() => { exporter.StartExport(fermenterList, From, To, saveFileDialog.FileName, Cts.Token); }));
                TaskProgress.Add(exporter, 0);
            }
            else
            {
                foreach (var fermenter in CheckBoxList.GetChecked())
                {
                    var exporter = new Exporter();
                    exporter.ExportStarted += ExportStartedEventHandler;
                    exporter.ExportFinished += ExportFinishedEventHandler;
                    exporter.ExportProgressChanged += ExportProgressChangedEventHandler;
                    // Each foreach iteration has its own fermenter variable in C#, so each task
                    // exports its own fermenter.
                    TaskDictionary.Add(exporter, new Task(() => { exporter.StartExport(new List<Fermenter>() { fermenter }, From, To, saveFileDialog.Filename(fermenter.Name), Cts.Token); }));
                    TaskProgress.Add(exporter, 0);
                }
                if (checkBoxUnassigned.Checked)
                {
                    var exporter = new Exporter();
                    exporter.ExportStarted += ExportStartedEventHandler;
                    exporter.ExportFinished += ExportFinishedEventHandler;
                    exporter.ExportProgressChanged += ExportProgressChangedEventHandler;
                    TaskDictionary.Add(exporter, new Task(() => { exporter.StartExport(new List<Fermenter>() { new Fermenter("unassigned") }, From, To, saveFileDialog.Filename("unassiged"), Cts.Token); }));
                    TaskProgress.Add(exporter, 0);
                }
            }
            // Tasks are created unstarted and started only after every entry is added, so an early
            // finisher cannot empty TaskDictionary while others are still being registered.
            foreach (var task in TaskDictionary.Values)
            {
                task.Start();
            }
        }

        private void SetCheckBoxes(bool value)
        {
            // Only enabled boxes change, so fermenters the database does not list stay unchecked.
            CheckBoxList.Where(checkBox => checkBox.Enabled).ToList().ForEach(checkBox => checkBox.Checked = value);
        }

        private void StartAutoExport()
        {
            OnAutoExport = true;
            // Example: interval 3 and today day 10 give From = day 7 00:00 and To = day 10 00:00,
            // with the file named after From.
            To = DateTime.Today;
            From = To.AddDays(-AutoExportInterval);

            CurrentAutoExport = To;

            saveFileDialog.FileName = Path.Combine(AutoExportPath, From.ToFilename() + ".csv");
            // Only fermenter boxes count here. If none is checked, NextAutoExport stays unchanged
            // and each later tick tries again.
            if (CheckBoxList.GetChecked().Count > 0)
            {
                PerformExport();
            }
            else
            {
                Log.Warning("AutoExport: No Fermenter Selected, not exporting.");
            }
        }

        private void UpdateSettings()
        {
            // Upgrade runs once and the flag is cleared, so it is not repeated on later starts.
            if (Properties.Settings.Default.UpdateRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpdateRequired = false;
            }

            if (AutoExportMode)
            {
                var _ = Properties.Settings.Default.LastAutoExport;
                if (Properties.Settings.Default.LastAutoExport == DateTime.MinValue) 
                { 
                    LastAutoExport = DateTime.MinValue; 
                }
                else
                {
                    LastAutoExport = Properties.Settings.Default.LastAutoExport;
                }

                // A previous export pushes the next one a full saved interval ahead of it; a
                // missing date makes the next one due at once.
                if (LastAutoExport > DateTime.MinValue)
                {
                    NextAutoExport = LastAutoExport.AddDays(Properties.Settings.Default.AutoExportInterval);
                }
                else
                {
                    NextAutoExport = DateTime.Now;
                }

                if (string.IsNullOrWhiteSpace(Properties.Settings.Default.AutoExportPath))
                {
                    Properties.Settings.Default.AutoExportPath = GetStandardExportFolder;
                }

                // Saved names only add checks to boxes InitializeCheckBoxes set; they never clear
                // any and ignore whether a box is enabled.
                if (Properties.Settings.Default.FermenterList != null && Properties.Settings.Default.FermenterList.Count > 0)
                {
                    var fermenters = Properties.Settings.Default.FermenterList.Cast<string>().Select(fermenterName => new Fermenter(fermenterName)).ToList();
                    CheckBoxList.ForEach(checkBox => { if(fermenters.Any(fermenter => fermenter.Name.Equals(checkBox.Tag))) checkBox.Checked = true; });
                }

                // Also persists the default path written above.
                Properties.Settings.Default.Save();

                AutoExportPath = Properties.Settings.Default.AutoExportPath;
                AutoExportInterval = Properties.Settings.Default.AutoExportInterval;
                // This fires ValueChanged, but IsLoading is still true, so that handler returns at
                // once.
                numericUpDownExportInterval.Value = AutoExportInterval;
                // Setting true here raises CheckedChanged, which starts the timer; leaving it
                // false raises nothing.
                checkBoxActivateAutoExport.Checked = Properties.Settings.Default.UsesAutoExport;
            }
        }

        private bool ValidateDates()
        {
            // Only the date part comes from the date picker and only the time part from the time
            // picker; both are the local wall-clock times that the pickers show.
            From = new DateTime(dateTimePickerStartDate.Value.Year, dateTimePickerStartDate.Value.Month, dateTimePickerStartDate.Value.Day, dateTimePickerStartTime.Value.Hour, dateTimePickerStartTime.Value.Minute, dateTimePickerStartTime.Value.Second, DateTimeKind.Local);
            To = new DateTime(dateTimePickerEndDate.Value.Year, dateTimePickerEndDate.Value.Month, dateTimePickerEndDate.Value.Day, dateTimePickerEndTime.Value.Hour, dateTimePickerEndTime.Value.Minute, dateTimePickerEndTime.Value.Second, DateTimeKind.Local);
            // Equal times are rejected: both at 10:00:00 give 0 and fail. Sub-second parts are
            // dropped.
            return DateTime.Compare(From, To) < 0;
        }

        List<Control> guiControls;

        private void InitializeGuiControls()
        {
            // Listed in the same top-to-bottom order as flowLayoutPanel10 and built on first use.
            guiControls = new List<Control>() { panelTimePickerFrame, groupBoxExportTo, groupBoxSelection, panelExportCancel, panelAutoExportFrame };
        }

        private void ResizeForm()
        {
            if (guiControls == null) InitializeGuiControls();

            panelTimePickerFrame.Visible = !AutoExportMode;
            panelExportCancel.Visible = !AutoExportMode;
            panelAutoExportFrame.Visible = AutoExportMode;
            
            // Each visible control adds its height plus 6. With designer sizes in manual mode: 3 +
            // 116 + 82 + 205 + 42 = 448, so Height is 488.
            int location = 3;
            foreach (var control in guiControls)
            {
                if (control.Visible)
                {
                    location = location + control.Height + 6;
                    Console.WriteLine($"{control.Name} Location: {control.Location} h: {location}");
                }
            }
            Height = location+40;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so StartAutoExport and
        /// PerformExport run off the UI thread from here.
        /// </summary>
        private void AutoExportTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (UsesAutoExport)
            {
                // The timer ticks every 10 minutes, so an export starts up to 10 minutes after
                // NextAutoExport passes.
                // No new export starts while a previous one still holds the cancellation source.
                if(DateTime.Now > NextAutoExport && Cts == null)
                {
                    StartAutoExport();
                }
            }
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            Close();
        }

        private void CheckBoxActivateAutoExport_CheckedChanged(object sender, EventArgs e)
        {
            UsesAutoExport = checkBoxActivateAutoExport.Checked;
            groupBoxAutoExport.Enabled = UsesAutoExport;
            Properties.Settings.Default.UsesAutoExport = UsesAutoExport;
            Properties.Settings.Default.Save();

            if (checkBoxActivateAutoExport.Checked)  // on Activation of AutoExport
            {
                // Each activation adds one more Elapsed subscription and deactivation removes one;
                // deactivating does not stop the timer.
                AutoExportTimer.Elapsed += AutoExportTimer_Elapsed;
                AutoExportTimer.Interval = 10 * 60 * 1000; // every 10 minutes
                AutoExportTimer.Start();
                Icon = Properties.Resources.BlueVisExportTimer;

                // Eleven minutes is just past one tick, so the first tick at 10 minutes skips and
                // the second at about 20 minutes starts the export.
                if (NextAutoExport < DateTime.Today)
                {
                    NextAutoExport = DateTime.Now.AddMinutes(11);
                }
                // Set Fermenter List from current Selection
                var checkedFermenters = CheckBoxList.GetChecked();
                // Saves the current fermenter selection for later runs; the "unassigned" box is
                // not part of it.
                Properties.Settings.Default.FermenterList = new System.Collections.Specialized.StringCollection();
                Properties.Settings.Default.FermenterList.AddRange(checkedFermenters.Select(c => c.Name).ToArray());
                Properties.Settings.Default.Save();
            }
            else  // on Deactivation of AutoExport
            {
                labelNextAutoExport.Text = "";
                labelLastAutoExport.Text = "";
                Icon = Properties.Resources.BlueVisExport;
                try
                {
                    AutoExportTimer.Elapsed -= AutoExportTimer_Elapsed;
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Exception on Handle removed: " + ex.Message);
                }
            }
            // Selection and output mode stay locked while auto-export is active, keeping them in
            // line with the saved list.
            groupBoxSelection.Enabled = !UsesAutoExport;
            groupBoxExportTo.Enabled = !UsesAutoExport;
        }

        private void ExportStartedEventHandler(object sender, ExportStartedEventArgs e)
        {
            // Each exporter's start repeats this status and Show on the UI thread.
            this.Invoke(new MethodInvoker(() =>
            {
                ExportProgressForm.Status("Retrieving Information from Database!");
            }));
            this.Invoke(new MethodInvoker(() => ExportProgressForm.Show()));
        }

        private void ExportFinishedEventHandler(object sender, ExportFinishedEventArgs e)
        {
            lock (thisLock)
            {
                TaskDictionary.Remove((Exporter)sender);
            }

            // The count is read after the lock is released; only the call that empties the
            // dictionary runs this block.
            if (TaskDictionary.Count == 0)
            {
                if (InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => Show()));
                }
                else
                {
                    Show();
                }
                this.Invoke(new MethodInvoker(() => ExportProgressForm.Hide()));
                TaskProgress.Clear();
                // Clearing Cts lets the timer start the next auto export.
                Cts = null;

                if (OnAutoExport)
                {
                    // Example: a run with To = day 10 00:00 and interval 1 sets Last to day 10
                    // 00:00 and Next to day 11 00:00, whenever it finishes.
                    LastAutoExport = CurrentAutoExport;
                    NextAutoExport = LastAutoExport.AddDays(AutoExportInterval);
                    Properties.Settings.Default.LastAutoExport = LastAutoExport;
                    Properties.Settings.Default.Save();
                    OnAutoExport = false;
                }
            }
        }

        private void ExportProgressChangedEventHandler(object sender, ExportProgressChangedEventArgs e)
        {
            int progress = 0;
            lock (thisLock)
            {
                // A null Progress keeps the exporter's previous value.
                TaskProgress[(Exporter)sender] = e.Progress ?? TaskProgress[(Exporter)sender];
                progress = TaskProgress.Progress();
            }
            // BeginInvoke posts the update without waiting, so the exporter's thread keeps
            // working.
            BeginInvoke(new MethodInvoker(() => ExportProgressForm.Status(e.Message, progress)));
        }

        private void FormExportMenu_Load(object sender, EventArgs e)
        {
            // Settings load before ResizeForm, and IsLoading is cleared last.
            UpdateSettings();
            ResizeForm();
            IsLoading = false;
        }

        private void NumericUpDownExportInterval_ValueChanged(object sender, EventArgs e)
        {
            if (IsLoading) return;
            AutoExportInterval = (int)numericUpDownExportInterval.Value;
            // With no recorded export, LastAutoExport is MinValue, so Next lands far in the past
            // and the next tick exports.
            NextAutoExport = LastAutoExport.AddDays(AutoExportInterval);
            Properties.Settings.Default.AutoExportInterval = AutoExportInterval;
            Properties.Settings.Default.Save();
        }

        public void CancelExportRequestEventHandler(object sender, CancelExportRequestEventArgs e)
        {
            Log.Warning("Cancellation Request: " + e.ToString());
            // Cancel only signals the token the tasks read; with no run in progress, nothing
            // happens.
            if (Cts != null)
            {
                Cts.Cancel();
                Log.Warning("Started Cancel Request");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped and unhooked only inside the same check that disposes
            // components.
            if (disposing && (components != null))
            {
                AutoExportTimer.Stop();
                AutoExportTimer.Elapsed -= AutoExportTimer_Elapsed;
                AutoExportTimer.Dispose();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ButtonSetAutoExportPath_Click(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.ShowNewFolderButton = true;
                fbd.SelectedPath = AutoExportPath;
                DialogResult result = fbd.ShowDialog();

                // The path is saved only when the dialog ends with OK.
                if (result == DialogResult.OK)
                {
                    AutoExportPath = fbd.SelectedPath;
                    Properties.Settings.Default.AutoExportPath = AutoExportPath;
                    Properties.Settings.Default.Save();
                }
            }
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            if (UsesAutoExport)
            {
                // Sets Last to 01:00 today and Next to Last plus the interval in hours, not days
                // (interval 1 gives 02:00), then exports at once whatever Next says.
                LastAutoExport = DateTime.Today.AddHours(1);
                NextAutoExport = LastAutoExport.AddHours(AutoExportInterval);
                StartAutoExport();
            }
        }

        private void ContextButtonShowForm_Click(object sender, EventArgs e)
        {
            ShowFromNotifyIcon();
        }

        private void NotifyIconAutoExport_DoubleClick(object sender, EventArgs e)
        {
            ShowFromNotifyIcon();
        }

        private void ShowFromNotifyIcon()
        {
            // Restores the window and hides the tray icon.
            Show();
            WindowState = FormWindowState.Normal;
            notifyIconAutoExport.Visible = false;
        }

        private void FormExportMenu_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
            {
                // Only auto-export mode hides to the tray when minimized; any other window state
                // hides the icon.
                if (AutoExportMode)
                {
                    Hide();
                    notifyIconAutoExport.Visible = true;
                }
            }
            else
            {
                notifyIconAutoExport.Visible = false;
            }
        }
    }
}
