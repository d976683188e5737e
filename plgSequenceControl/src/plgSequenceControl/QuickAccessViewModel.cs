/*
 * Holds the display state of one sensor's sequence for the quick-access window and raises
 * PropertyChanged for each bound value. Update first swaps in a newer copy of the sequence if its
 * file changed on disk. It then recomputes the mode, uptime, current outputs and remaining times
 * as display strings. Setting CurrentMode derives the five button-enabled flags from the mode.
 * Every setter raises PropertyChanged even when the value is unchanged.
 */
using FenlaDor.SequencerPlugin;
using BlueVis.SequencerPlugin;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace plgSequenceControl
{
    public class QuickAccessViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Passed by ref in Update, so a reloaded sequence replaces this reference directly,
        /// bypassing the private setter.
        /// </summary>
        private Sequence sequence;
        public Sequence Sequence
        {
            get { return sequence; }
            private set
            {
                sequence = value;
            }
            }
        public int SensorNo { get; set; }

        public QuickAccessViewModel(Sequence sequence, int sensorNo)
        {
            this.Sequence = sequence;
            this.SensorNo = sensorNo;
        }
        private string sensorName;
        public string SensorName
        {
            get
            {
                return sensorName;
            }
            set
            {
                sensorName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shown until the first Update replaces it.
        /// </summary>
        private string upTime = "00:00";

        /// <summary>
        /// UpTime as  HH:mm:ss
        /// </summary>
        public string UpTime
        {
            get { return upTime; }
            set
            {
                upTime = value;
                OnPropertyChanged();
            }
        }

       
        private bool startEnabled;

        public bool StartEnabled
        {
            get { return startEnabled; }
            set
            {
                startEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool pauseEnabled;

        public bool PauseEnabled
        {
            get { return pauseEnabled; }
            set
            {
                pauseEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool resumeEnabled;
        public bool ResumeEnabled
        {
            get { return resumeEnabled; }
            set
            {
                resumeEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool stopEnabled;

        public bool StopEnabled
        {
            get { return stopEnabled; }
            set
            {
                stopEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool resetEnabled;

        public bool ResetEnabled
        {
            get { return resetEnabled; }
            set
            {
                resetEnabled = value;
                OnPropertyChanged();
            }
        }

        private Mode currentMode;

        public Mode CurrentMode
        {
            get { return currentMode; }
            set
            {
                currentMode = value;
                // Button rules: Start only in Waiting, Pause only in Running, Resume only in
                // Paused, Stop in Running or Paused, and Reset in Stopped or any mode declared
                // after it (Finished, Resetting), because the comparison uses enum order.
                this.StartEnabled = this.currentMode == Mode.Waiting;
                this.PauseEnabled = this.currentMode == Mode.Running;
                this.ResumeEnabled = this.currentMode == Mode.Paused;
                this.StopEnabled = this.currentMode == Mode.Running || this.currentMode == Mode.Paused;
                this.ResetEnabled = this.currentMode >= Mode.Stopped;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        private string outputs;
        public string Outputs
        {
            get
            {
                return outputs;
            }
            set
            {
                outputs = value;
                OnPropertyChanged();
            }
        }

        private string stepDuration;
        public string StepDuration
        {
            get
            {
                return stepDuration;
            }
            set
            {
                stepDuration = value;
                OnPropertyChanged();
            }
        }


        private string stepRemaining;
        public string StepRemaining
        {
            get { return stepRemaining; }
            set
            {
                stepRemaining = value;
                OnPropertyChanged();
            }
        }

        private string totalRemaining;

        public string TotalRemaining
        {
            get { return totalRemaining; }
            set
            {
                totalRemaining = value;
                OnPropertyChanged();
            }
        }

        private string stepInfo;
        public string StepInfo
        {
            get { return stepInfo; }
            set
            {
                stepInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reloads the sequence when its file is newer, then refreshes every displayed value; the
        /// window calls this on load and on each timer tick.
        /// </summary>
        internal void Update()
        {
            // Controls plugin reloads changes form file everytime they are called
            // so does this window
            SequenceControl.GetUpdateFromSequenceFile(ref sequence, this.SensorNo);

            this.CurrentMode = this.Sequence.Status.CurrentMode;
            // GetUpTime is scaled by 60 and rounded to whole seconds: 2.5 becomes 150, shown as
            // 00:02:30.
            var upTimeMinutes = Math.Round(this.Sequence.GetUpTime() *60,0);
           
            this.UpTime = TimeSpan.FromSeconds(upTimeMinutes).ToString();
            // The step returned by Calculate supplies the outputs, duration and start offset used
            // below.
            OutputStep output = this.Sequence.Calculate();
            
            // Builds text such as 'O.1: 3.14 | O.2: 0 | ', with 1-based labels, values rounded to
            // two places and a trailing separator.
            var i=1;
            List<string> lst = new List<string>();
            foreach (var d in output.Output)
            {
                lst.Add($"O.{i++}: {Math.Round(d,2)} | ");
            }
            this.Outputs =  string.Join("", lst);
            this.StepDuration = output.Duration().ToString();
            // Sequence end is the last step's start offset plus its duration; 0 if Steps is empty.
            var totalSeqDuration = this.Sequence.Steps.Any() ? this.Sequence.Steps.Last().TotalDurationMinutes + this.Sequence.Steps.Last().DurationMinutes : 0;

            var now = this.sequence.GetUpTime();
            // Step end minus uptime, in seconds: a step starting at 10 with duration 5, at uptime
            // 12.5, leaves 2.5, i.e. 150 s, shown as 00:02:30; nothing clamps it, so past the
            // step's end the span is negative.
            var remainingDurationOfCurrentSte =  TimeSpan.FromSeconds(Math.Round((output.TotalDurationMinutes + output.DurationMinutes - now)*60,0));
            this.StepRemaining = remainingDurationOfCurrentSte.ToString();
            // Same arithmetic, measured against the sequence end computed above.
            var totalStepDuration = TimeSpan.FromSeconds(Math.Round((totalSeqDuration - now)*60,0));
            this.TotalRemaining = totalStepDuration.ToString();
            // CurrentStepNo is shown 1-based: 0 with three steps reads '1 of 3'.
            this.StepInfo = (this.Sequence.CurrentStepNo + 1).ToString() + " of " + this.Sequence.Steps.Count.ToString();
        }
    }
}
