/*
 * Models a timed output sequence. It is started, paused, resumed and stopped either directly or by
 * event switches that fire when a parameter value meets a threshold. Sequence holds an ordered
 * list of OutputStep entries, each with a duration and a list of output values. Calculate turns
 * the durations into start offsets and picks the step whose window contains the run time, which
 * GetUpTime derives from the Status timestamps minus pauses. Each state change writes the whole
 * sequence, status included, back to its XML file. EvaluateEventSwitches reads switches bound to
 * parameter names through ParameterEventMap.
 */
using ExtensionMethods;
using FenlaDor.SequencerPlugin;
using plgSequenceControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BlueVis.SequencerPlugin
{
    /// <summary>
    /// A named threshold trigger: a stored parameter value is tested against CompareValue with the
    /// chosen operator, and after a hit the value is moved off the threshold, so each fresh value
    /// fires at most once.
    /// </summary>
    [Serializable]
    public class EventSwitch
    {
        public string Name { get; set; }
        public Comparer ComparedToParameter
        {
            get => comparedToParameter;
            // The delegate field is private and not serialized, so setting this property,
            // including when XmlSerializer sets it on load, is what rebuilds the comparer; a value
            // outside the three cases leaves the previous delegate in place.
            set
            {
                comparedToParameter = value;
                switch (value)
                {
                    case Comparer.Greater:
                        comparer = ExtensionMethods.SequencerExtensions.GreaterThan();
                        return;
                    case Comparer.Equal:
                        comparer = ExtensionMethods.SequencerExtensions.EqualTo();
                        return;
                    case Comparer.Smaller:
                        comparer = ExtensionMethods.SequencerExtensions.LessThan();
                        return;
                }
            }
        }
        /// <summary>
        /// Not saved; it starts at 0 and is fed at run time through Compare(double) or direct
        /// assignment.
        /// </summary>
        [XmlIgnore]
        public double ParameterValue { get; set; }
        /// <summary>
        /// With the defaults (Equal, CompareValue 1, ParameterValue 0) a new switch stays false
        /// until the parameter becomes exactly 1.
        /// </summary>
        public double CompareValue { get; set; } = 1.0;
        [XmlIgnore]
        public string SensorName { get; set; } = "";
        public bool IsActive { get; set; } = true;
        /// <summary>
        /// The initial delegate matches the initial comparedToParameter of Equal; the two must stay
        /// in step.
        /// </summary>
        private Func<double, double, bool> comparer = ExtensionMethods.SequencerExtensions.EqualTo();
        private Comparer comparedToParameter = Comparer.Equal;

        public EventSwitch() { }
        public EventSwitch(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Stores the value and then evaluates it, so a hit overwrites the value just stored.
        /// </summary>
        public bool Compare(double parameterValue)
        {
            this.ParameterValue = parameterValue;
            return Compare();
        }

        public bool Compare()
        {
            // An inactive switch reports false and leaves ParameterValue untouched, so a pending
            // value can still fire once the switch is reactivated.
            if (!IsActive)
            {
                return false;
            }
            bool result = comparer(ParameterValue, CompareValue);
            if (result)
            {
                // Moving the value after a hit keeps repeated Compare() calls on the same stored
                // value from firing again.
                ResetParameter();
            }
            return result;
        }

        private void ResetParameter()
        {
            // Each branch puts the value on the failing side of its own test: with CompareValue 1,
            // Greater and Equal reset to 0 and Smaller resets to 2.
            switch (ComparedToParameter)
            {
                case Comparer.Greater:
                    ParameterValue = CompareValue - 1.0;
                    break;
                case Comparer.Equal:
                    ParameterValue = CompareValue - 1.0;
                    break;
                case Comparer.Smaller:
                    ParameterValue = CompareValue + 1.0;
                    break;
            }
        }

        public enum Comparer
        {
            Greater,
            Equal,
            Smaller
        }
    }

    /// <summary>
    /// One segment of a run: Output is held for DurationMinutes, starting TotalDurationMinutes
    /// after the run began; Sequence.UpdateSteps computes that start offset.
    /// </summary>
    [Serializable]
    public class OutputStep
    {
        public double DurationMinutes { get; set; }
        public double TotalDurationMinutes { get; set; }
        public List<double> Output { get; private set; }

        public OutputStep()
        {
            Output = new List<double>();
            DurationMinutes = 0.0;
        }

        public OutputStep(double durationInMinutes, List<double> outputs)
        {
            DurationMinutes = durationInMinutes;
            Output = outputs;
        }

        /// <summary>
        /// Both bounds are exclusive: for a step at offset 10 lasting 6, uptimes 10 and 16 fall
        /// outside, so at an exact boundary no step matches.
        /// </summary>
        public bool IsActive(double duration)
        {
            return duration > TotalDurationMinutes && duration < TotalDurationMinutes + DurationMinutes;
        }

        public TimeSpan Duration()
        {
            return TimeSpan.FromMinutes(DurationMinutes);
        }

        public TimeSpan TotalDuration()
        {
            return TimeSpan.FromMinutes(TotalDurationMinutes);
        }

        /// <summary>
        /// Example: duration 10 with outputs 1, 5, 10 gives "10 || 1, 5, 10".
        /// </summary>
        public override string ToString()
        {
            return DurationMinutes.ToString() + " || " + string.Join(", ", Output);
        }
    }


    /// <summary>
    /// Persisted run state: DateTime.MinValue marks a timestamp as unset, and PauseSpanMinutes sums
    /// only pauses that have been resumed.
    /// </summary>
    [Serializable]
    public class Status
    {
        public TimeSpan PauseSpan()
        {
            return TimeSpan.FromMinutes(PauseSpanMinutes);
        }

        public double PauseSpanMinutes { get; set; }

        public Mode CurrentMode { get; set; }

        public DateTime StartTime { get; set; } = DateTime.MinValue;

        public DateTime StopTime { get; set; } = DateTime.MinValue;

        public DateTime PauseBegin { get; set; } = DateTime.MinValue;
    }

    [Serializable]
    public class Sequence
    {
        [XmlIgnore]
        public string FileName { get; private set; }

        [XmlIgnore]
        internal string StatusFile { get; private set; }
        /// <summary>
        /// Zero-based index of the step chosen by the last Calculate, or -1 when no step matched.
        /// </summary>
        [XmlIgnore]
        public int CurrentStepNo { get; private set; }

        /// <summary>
        /// After a load or save this holds the file's local last-write time.
        /// </summary>
        public DateTime LastWriteTime { get; set; }
        public Status Status { get; set; }
        [XmlArray]
        public List<EventSwitch> EventSwitches { get; set; }
        [XmlArray]
        public List<OutputStep> Steps { get; set; }
        /// <summary>
        /// Not serialized; UpdateParameterEventMap rebuilds it from EventSwitches and creates any
        /// switch that is missing.
        /// </summary>
        [XmlIgnore]
        public Dictionary<SequenceControl.ParameterNames, EventSwitch> ParameterEventMap = new Dictionary<SequenceControl.ParameterNames, EventSwitch>();

        public Sequence()
        {
            Status = new Status();
            EventSwitches = new List<EventSwitch>();
            Steps = new List<OutputStep>();
        }
        /// <summary>
        /// With demo true the post-increments build three steps: duration 10 with outputs 1, 5, 10;
        /// duration 6 with 2, 6, 11; duration 3 with 3, 7, 12; so the offsets are 0, 10, 16 and the
        /// run ends at 19 minutes.
        /// </summary>
        public Sequence(bool demo) : this()
        {
            if (demo)
            {
                int output1 = 1;
                int output2 = 5;
                int output3 = 10;
                Steps.Add(new OutputStep(output3, new List<double> { output1++, output2++, output3++ }));
                Steps.Add(new OutputStep(output2, new List<double> { output1++, output2++, output3++ }));
                Steps.Add(new OutputStep(output1, new List<double> { output1++, output2++, output3++ }));
                Status.CurrentMode = Mode.Waiting;
            }
            else
            {
                // A single step lasting 1 minute with one output of 1.0.
                Steps.Add(new OutputStep(1, new List<double> { 1.0 }));
                Status.CurrentMode = Mode.Waiting;
            }
            // Creates a switch for every parameter name, so EvaluateEventSwitches can index the
            // map.
            UpdateParameterEventMap(false);

        }

        /// <summary>
        /// Returns the outputs for the current uptime, or zeros sized by OutputCount when the run
        /// is not started, falls between steps, or is not Running.
        /// </summary>
        public OutputStep Calculate()
        {
            int outputCount = OutputCount();
            List<double> zeros = new List<double>(Enumerable.Repeat<double>(0.0, outputCount));
            OutputStep outputStep = new OutputStep(0.0, zeros);
            double upTime = GetUpTime();

            if (Status.StartTime > DateTime.MinValue && upTime > 0.0)
            {

                // Offsets are recomputed on every call, so edited durations take effect at once.
                UpdateSteps();
                // The zero step is the fallback, so Contains tells whether a real step matched.
                outputStep = Steps.Where(s => s.IsActive(upTime)).DefaultIfEmpty(outputStep).First();

                if (Steps.Contains(outputStep))
                {
                    CurrentStepNo = Steps.IndexOf(outputStep);
                }
                else
                {
                    CurrentStepNo = -1;
                }

                // While paused, CurrentStepNo still names the step, but the returned outputs are
                // zeros.
                if (Status.CurrentMode != Mode.Running)
                {
                    outputStep = new OutputStep(0.0, zeros);
                }
                // Demo example: upTime 19.5 exceeds 16 + 3, so the mode becomes Finished and is
                // saved; after that GetUpTime returns 0, so this branch runs once.
                if (Steps.Count > 0 && upTime > Steps.Last().TotalDurationMinutes + Steps.Last().DurationMinutes)
                {
                    Status.CurrentMode = Mode.Finished;
                    Serialize();
                }
            }
            else
            {
                CurrentStepNo = -1;
            }
            return outputStep;

        }

        /// <summary>
        /// Run minutes excluding pauses; 0 in any mode other than Running or Paused, or when a
        /// needed timestamp is unset.
        /// </summary>
        public double GetUpTime()
        {
            if (Status.CurrentMode == Mode.Running)
            {
                if (Status.StartTime > DateTime.MinValue)
                {
                    double pauseUpTime = Status.PauseSpanMinutes;
                    // Example: started 10 minutes ago with 3 minutes of earlier pauses gives 7.
                    double upTime = (DateTime.UtcNow - Status.StartTime).TotalMinutes - pauseUpTime;
                    return upTime;
                }
            }
            else if (Status.CurrentMode == Mode.Paused)
            {
                if (Status.StartTime > DateTime.MinValue)
                {
                    if (Status.PauseBegin > DateTime.MinValue)
                    {
                        // Counting the current pause keeps the value frozen while paused: started
                        // 7 minutes ago, paused 2 minutes ago, no earlier pauses gives 5.
                        double pauseUpTime = Status.PauseSpanMinutes + (DateTime.UtcNow - Status.PauseBegin).TotalMinutes;
                        double upTime = (DateTime.UtcNow - Status.StartTime).TotalMinutes - pauseUpTime;
                        return upTime;
                    }
                }
            }

            return 0.0;
        }


        /// <summary>
        /// The output width comes from the first step only; no steps, a null list or an empty count
        /// all give 1.
        /// </summary>
        public int OutputCount()
        {
            int outputCount;
            try
            {
                if (Steps == null || Steps.Count == 0)
                {
                    outputCount = 1;
                }
                else
                {
                    outputCount = Steps[0]?.Output?.Count ?? 1;
                }
            }
            catch (Exception unexpectedEx)
            {
                Log.Information("Unexpected Exception", unexpectedEx);
                outputCount = 1;
            }
            if (outputCount <= 0)
            {
                return 1;
            }
            return outputCount;
        }

        /// <summary>
        /// Start, Pause and Cancel are tested in that order in one pass, so if all three hold, one
        /// call can start, pause and then stop the run.
        /// </summary>
        public void EvaluateEventSwitches()
        {
            // With true, missing entries are added and existing bindings are kept.
            UpdateParameterEventMap(true);

            if (this.ParameterEventMap[SequenceControl.ParameterNames.Start].Compare())
            {
                Start();
            }

            if (this.ParameterEventMap[SequenceControl.ParameterNames.Pause].Compare())
            {
                Pause();
            }

            if (this.ParameterEventMap[SequenceControl.ParameterNames.Cancel].Compare())
            {
                Stop();
            }
        }

        /// <summary>
        /// With initOnly false, every entry is rebound to the switch in EventSwitches that has the
        /// enum member's name.
        /// </summary>
        public void UpdateParameterEventMap(bool initOnly = false)
        {
            try
            {
                foreach (SequenceControl.ParameterNames item in Enum.GetValues(typeof(SequenceControl.ParameterNames)))
                {
                    EventSwitch es = GetSwitch(item.ToString());
                    if (!ParameterEventMap.ContainsKey(item))
                    {
                        ParameterEventMap.Add(item, es);
                    }
                    else if (!initOnly)
                    {
                        ParameterEventMap[item] = es;
                    }
                }
            }
            catch (Exception unexpectedEx)
            {
                Log.Information("Unexpected Exception", unexpectedEx);
                throw;
            }

        }

        public EventSwitch GetSwitch(string name)
        {
            // Names match exactly and the first match wins; an unmatched name yields a new switch
            // that is appended, so it is saved with the sequence.
            EventSwitch es = EventSwitches.Where(s => s.Name == name).DefaultIfEmpty(new EventSwitch(name)).First();
            if (!EventSwitches.Contains(es))
            {
                EventSwitches.Add(es);
            }

            return es;
        }

        /// <summary>
        /// Allowed only in modes that Mode orders at or after Stopped; it clears every timestamp
        /// and the pause total and returns to Waiting.
        /// </summary>
        public bool Reset()
        {
            if (Status.CurrentMode >= Mode.Stopped)
            {
                Log.Debug("Reset sequence", null);
                Status.CurrentMode = Mode.Resetting;
                Status.StartTime = DateTime.MinValue;
                Status.StopTime = DateTime.MinValue;
                Status.PauseBegin = DateTime.MinValue;
                Status.PauseSpanMinutes = 0;
                Status.CurrentMode = Mode.Waiting;
                Serialize();
                return true;
            }
            return false;
        }

        public bool Start()
        {
            // Only a Waiting sequence starts; StartTime is UTC because GetUpTime measures against
            // UtcNow.
            if (Status.CurrentMode == Mode.Waiting)
            {
                Log.Debug("Start sequence", null);
                Status.StartTime = DateTime.UtcNow;
                Status.CurrentMode = Mode.Running;
                Serialize();
                return true;
            }
            return false;
        }
        public bool Pause()
        {
            // Only the pause start is recorded here; Resume adds the elapsed pause to the total.
            if (Status.CurrentMode == Mode.Running)
            {
                Log.Debug("Pause sequence", null);
                Status.PauseBegin = DateTime.UtcNow;
                Status.CurrentMode = Mode.Paused;
                Serialize();
                return true;
            }
            return false;
        }
        public bool Stop()
        {
            // Clearing StartTime makes Calculate return zeros with step -1; the pause fields stay
            // until Reset.
            if (Status.CurrentMode == Mode.Running || Status.CurrentMode == Mode.Paused)
            {
                Log.Debug("Stop sequence", null);
                Status.StartTime = DateTime.MinValue;
                Status.StopTime = DateTime.UtcNow;
                Status.CurrentMode = Mode.Stopped;
                Serialize();
                return true;
            }
            return false;
        }

        public bool Resume()
        {
            if (Status.CurrentMode == Mode.Paused)
            {
                if (Status.PauseBegin > DateTime.MinValue)
                {
                    // Example: paused at minute 5 and resumed at minute 8 adds 3 to the total.
                    Status.PauseSpanMinutes += (DateTime.UtcNow - Status.PauseBegin).TotalMinutes;
                }
                Log.Debug("Resume sequence", null);
                Status.PauseBegin = DateTime.MinValue;
                Status.CurrentMode = Mode.Running;
                Serialize();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the file, takes LastWriteTime from the file system over any saved value, and
        /// rebinds the map; errors are logged and rethrown.
        /// </summary>
        public static Sequence Deserialize(string fileName)
        {
            Sequence seq = new Sequence();
            var serialzer = new XmlSerializer(typeof(Sequence));
            try
            {
                using (var sr = System.IO.File.OpenText(fileName))
                {
                    seq = (Sequence)serialzer.Deserialize(sr);
                    seq.FileName = fileName;
                    seq.LastWriteTime = new System.IO.FileInfo(fileName).LastWriteTime;
                    seq.UpdateParameterEventMap(false);
                }
                return seq;
            }
            catch (InvalidOperationException ioEx)
            {
                Log.Warning("Exception in Deserialize Method", ioEx);
                throw;
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// CreateText creates or truncates the file before serializing; offsets are recomputed so
        /// the saved TotalDurationMinutes agree, and on success FileName moves here, so later state
        /// changes save to this file. Failures are logged and rethrown.
        /// </summary>
        public static bool Serialize(string fileName, Sequence sequence)
        {
            var serializer = new XmlSerializer(typeof(Sequence));
            using (var sw = System.IO.File.CreateText(fileName))
            {
                try
                {
                    sequence.UpdateSteps();
                    serializer.Serialize(sw, sequence);
                    sequence.FileName = fileName;
                    sequence.LastWriteTime = new System.IO.FileInfo(fileName).LastWriteTime;
                    return true;
                }
                catch (Exception ex)
                {

                    Log.Warning("Exception in Serialize Method", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns false without writing for a sequence that was never loaded or saved.
        /// </summary>
        private bool Serialize()
        {
            if (!String.IsNullOrEmpty(FileName))
            {
                return Serialize(FileName, this);
            }
            return false;
        }

        /// <summary>
        /// Writes a copy without changing FileName or LastWriteTime; an exception during
        /// serialization is logged and gives false.
        /// </summary>
        public static bool SaveAs(string fileName, Sequence sequence)
        {
            Boolean isSuccessful = false;
            var serializer = new XmlSerializer(typeof(Sequence));
            using (var sw = System.IO.File.CreateText(fileName))
            {
                try
                {
                    sequence.UpdateSteps();
                    serializer.Serialize(sw, sequence);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Warning("Exception in SaveAs Method", ex);
                }
            }
            return isSuccessful;
        }

        /// <summary>
        /// Running sum: durations 10, 6 and 3 give offsets 0, 10 and 16.
        /// </summary>
        private void UpdateSteps()
        {
            double summary = 0.0;
            if (Steps.Count > 0)
            {
                for (int index = 0; index < Steps.Count; ++index)
                {
                    double tmp = Steps[index].DurationMinutes;
                    Steps[index].TotalDurationMinutes = summary;
                    summary += tmp;
                }
            }
        }
        /// <summary>
        /// The logger is resolved once from the service provider and shared by every instance.
        /// </summary>
        private static EvteRexLogger.ILog<Sequence> Log { get; } = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetService<EvteRexLogger.ILog<Sequence>>(EvteRexLogger.LogProvider.GetLogger());
    }

}
