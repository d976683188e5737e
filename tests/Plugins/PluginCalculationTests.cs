/*
 * Loads each soft-sensor plug-in dll through ServiceTick, gives a soft-sensor slot of a fresh
 * Globalvars constant inputs, runs service ticks and checks the outputs against numbers worked out
 * in the comments. Every calculation test keeps the same order: Load, then Configure, then Run
 * once or many times, changing parameters or flags on the slot between runs. Tests that need files
 * (formula, script or sequence files) give them random names under the common application data
 * folder or the temp folder and delete them in a finally block. The dialog test instead drives a
 * WinForms dialog on its own STA thread with two timers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BlueVis.SequencerPlugin;
using FenlaDor.SequencerPlugin;
using Newtonsoft.Json;
using VeldaDor;
using Xunit;

namespace Tests.Plugins
{
    // One collection: every plug-in builds its WinForms config form on load, and Mono's WinForms
    // does not take forms built on several threads at once.
    [Collection("Plugins")]
    public class AverageTests
    {
        /// <summary>
        /// Each input gets ten calls and is sampled on the tenth, so four inputs first fill the
        /// ring of depth 3 and then push the oldest sample out.
        /// </summary>
        [Fact]
        public void ArithmeticAverageSamplesEveryIntervalIntoARingOfDepth()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgAverage.dll", gv);
            // input, depth 3, a sample every 10 calls, method 1 (arithmetic)
            var sensor = ServiceTick.Configure(gv, 0, "", 3, 3, 10, 1);
            // Holds the output read after the tenth call of each input, in input order.
            var seen = new List<float>();
            foreach (var input in new float[] { 3, 6, 9, 12 })
            {
                sensor.Parameter[0].dfParameter = input;
                for (int call = 0; call < 10; call++)
                {
                    ServiceTick.Run(plugin, gv, 0);
                    // On the ninth call the output must still be the previous sample (0 before the
                    // first one), so the new input is only taken in on the tenth call of each
                    // block.
                    if (call == 8) Assert.Equal(seen.Count == 0 ? 0 : seen[seen.Count - 1], sensor.Values[0].dfValue);
                }
                // Read after the tenth call, once the sample for this input has been taken.
                seen.Add(sensor.Values[0].dfValue);
            }
            // always divided by the full depth: 3/3, (3+6)/3, (3+6+9)/3, then 3 drops out: (6+9+12)/3
            Assert.Equal(new float[] { 1, 3, 6, 9 }, seen);
        }

        /// <summary>
        /// With interval 1 the weight is 1/2, so each call moves the output halfway towards the
        /// current input.
        /// </summary>
        [Fact]
        public void ExponentialAverageMovesTowardsANewInputByTheWeight()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgAverage.dll", gv);
            // input 0, depth 3, interval 1 (every call, weight 1/2^1), method 2 (exponential)
            var sensor = ServiceTick.Configure(gv, 0, "", 0, 3, 1, 2);
            ServiceTick.Run(plugin, gv, 0);
            Assert.Equal(0.5f, sensor.Values[0].dfValue);     // seeded with 0 * 2 + 1, half of the sum goes out
            // From here on the input is 8, and each call halves the distance to 8: 0.5, then 4.25,
            // then 6.125.
            sensor.Parameter[0].dfParameter = 8;
            ServiceTick.Run(plugin, gv, 0);
            Assert.Equal(4.25f, sensor.Values[0].dfValue);    // (0.5 + 8) / 2, not seeded again
            ServiceTick.Run(plugin, gv, 0);
            Assert.Equal(6.125f, sensor.Values[0].dfValue);   // (4.25 + 8) / 2
        }
    }

    [Collection("Plugins")]
    public class PidTests
    {
        /// <summary>
        /// Sets the input (parameter 0) and the limit (parameter 6), and moves the sensor's Time
        /// ten seconds back before one tick, so each step counts as a 10 s interval in the
        /// integral, as the expected values below assume.
        /// </summary>
        private static Softsensor Step(VeldaDor.Globalvars gv, PluginInterface.IPlugin plugin, float input, float limit)
        {
            var sensor = gv.gSoftsensor[0];
            sensor.Parameter[0].dfParameter = input;
            sensor.Parameter[6].dfParameter = limit;
            sensor.Time = DateTime.Now.AddSeconds(-10);
            return ServiceTick.Run(plugin, gv, 0);
        }

        /// <summary>
        /// Configure takes input, setpoint, gain, reset time, rate time, offset and limit in that
        /// order, so parameter 6 is the limit that Step rewrites.
        /// </summary>
        [Fact]
        public void StepGivesGainTimesProportionalPlusIntegral()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgPID.dll", gv);
            // input 2, setpoint 5, gain 2, reset time 10 s, rate time 0, offset -100, limit 100
            ServiceTick.Configure(gv, 0, "", 2, 5, 2, 10, 0, -100, 100);
            var sensor = Step(gv, plugin, 2, 100);
            Assert.Equal(3, sensor.Values[2].dfValue);              // error = SP - PV
            Assert.Equal(1.5, sensor.Values[8].dfValue, 2);         // I = (0 + 3) * 10 s / (2 * 10 s)
            Assert.Equal(9, sensor.Values[1].dfValue, 1);           // 2 * (3 + 1.5)
            Step(gv, plugin, 2, 100);
            Assert.Equal(4.5, sensor.Values[8].dfValue, 1);         // the integral keeps adding up: + (3 + 3) * 10 s / (2 * 10 s)
        }

        /// <summary>
        /// Reset time is 0 here, and the expected values are gain times error with no integral
        /// part, clamped between offset 1 and limit 4.
        /// </summary>
        [Fact]
        public void ControlSignalIsClampedToOffsetAndLimit()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgPID.dll", gv);
            ServiceTick.Configure(gv, 0, "", 2, 5, 2, 0, 0, 1, 4);
            Assert.Equal(4, Step(gv, plugin, 2, 4).Values[1].dfValue);   // 2 * 3 = 6 above the limit 4
            Assert.Equal(1, Step(gv, plugin, 9, 4).Values[1].dfValue);   // 2 * -4 below the offset 1
            Assert.Equal(3, Step(gv, plugin, 3.5f, 4).Values[1].dfValue); // 2 * 1.5 inside
        }

        [Fact]
        public void ResetClearsTheIntegral()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgPID.dll", gv);
            ServiceTick.Configure(gv, 0, "", 2, 5, 2, 10, 0, -100, 100);
            Step(gv, plugin, 2, 100);
            // With the reset flag set, the second step must give 1.5 again instead of the 4.5 that
            // a plain second step gives, and the plug-in must clear the flag itself.
            gv.gSoftsensor[0].bReset = true;
            var sensor = Step(gv, plugin, 2, 100);
            Assert.False(sensor.bReset);
            Assert.Equal(1.5, sensor.Values[8].dfValue, 1);
        }
    }

    [Collection("Plugins")]
    public class GasRateTests
    {
        [Fact]
        public void CtrOtrFromFlaskGasAgainstAmbient()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgCtrOtr.dll", gv);
            // CO2 2.04 / O2 19.97 in the flask, ambient 0.04 / 20.97, flask 1 l, sample 0.1 l, 22.4 l/mol, k 1.1328 / 1.3404 1/h
            ServiceTick.Configure(gv, 0, "", 2.04f, 19.97f, 0.04f, 20.97f, 1, 0.1f, 22.4f, 1.1328f, 1.3404f);
            // Thirty calls before the checked run, so the averaged readings are full.
            for (int call = 0; call < 30; call++)
            {
                ServiceTick.Run(plugin, gv, 0);   // the readings are averaged over 30 calls
            }
            var sensor = ServiceTick.Run(plugin, gv, 0);
            // unchanged gas: only the diffusion loss k·N is replaced, N = Δ% · 0.9 l / (100 · 22.4 l/mol)
            Assert.Equal(2 * 0.9 / 2240 * 1.1328 * 1000 / 0.1, sensor.Values[0].dfValue, 2);
            Assert.Equal(1 * 0.9 / 2240 * 1.3404 * 1000 / 0.1, sensor.Values[1].dfValue, 2);
            // The third output is the ratio of the first two, checked to three places.
            Assert.Equal(sensor.Values[0].dfValue / sensor.Values[1].dfValue, sensor.Values[2].dfValue, 3);
        }

        /// <summary>
        /// Both slots run through one loaded plug-in instance, so the checks show that what one
        /// sensor keeps from its previous run does not leak into the other's result.
        /// </summary>
        [Fact]
        public void TwoCtrOtrSensorsKeepTheirOwnPreviousAmounts()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgCtrOtr.dll", gv);
            // the flask above, and a second one with twice its CO2 and O2 differences
            ServiceTick.Configure(gv, 0, "", 2.04f, 19.97f, 0.04f, 20.97f, 1, 0.1f, 22.4f, 1.1328f, 1.3404f);
            // Slot 1 has the CO2 difference 4.04 − 0.04 = 4 and the O2 difference 20.97 − 18.97 =
            // 2, so its expected rates are twice those of slot 0.
            ServiceTick.Configure(gv, 1, "", 4.04f, 18.97f, 0.04f, 20.97f, 1, 0.1f, 22.4f, 1.1328f, 1.3404f);
            // 31 rounds: 30 fill the averaging and the last one is checked, as in the
            // single-sensor test.
            for (int call = 0; call < 31; call++)
            {
                ServiceTick.Run(plugin, gv, 0);   // one tick runs the soft sensors one after the other
                ServiceTick.Run(plugin, gv, 1);
            }
            Assert.Equal(2 * 0.9 / 2240 * 1.1328 * 1000 / 0.1, gv.gSoftsensor[0].Values[0].dfValue, 2);
            Assert.Equal(1 * 0.9 / 2240 * 1.3404 * 1000 / 0.1, gv.gSoftsensor[0].Values[1].dfValue, 2);
            Assert.Equal(4 * 0.9 / 2240 * 1.1328 * 1000 / 0.1, gv.gSoftsensor[1].Values[0].dfValue, 2);
            Assert.Equal(2 * 0.9 / 2240 * 1.3404 * 1000 / 0.1, gv.gSoftsensor[1].Values[1].dfValue, 2);
        }

        [Fact]
        public void CerOurRqFromInletAndOutletGas()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgCerOurRq.dll", gv);
            // 60 l/h into 2 l; inlet O2 20.95 / CO2 0.04, outlet 19 / 2 (Vol.%)
            ServiceTick.Configure(gv, 0, "", 60, 2, 0.04f, 20.95f, 2, 19);
            // The first run has one reading and 29 empty places among the 30 averaged.
            var sensor = ServiceTick.Run(plugin, gv, 0);
            Assert.Equal(26.24 / 30, sensor.Values[0].dfValue, 2);   // the mean of 30 readings, 29 still empty
            // The remaining 29 readings fill the average so that the full values show.
            for (int call = 1; call < 30; call++)
            {
                ServiceTick.Run(plugin, gv, 0);
            }
            Assert.Equal(26.24, sensor.Values[0].dfValue, 1);   // CER
            Assert.Equal(26.07, sensor.Values[1].dfValue, 1);   // OUR
            // RQ is CER over OUR: 26.24 / 26.07 ≈ 1.0065, which rounds to 1.01.
            Assert.Equal(1.01, sensor.Values[2].dfValue, 2);    // RQ
        }
    }

    [Collection("Plugins")]
    public class MathSensorTests
    {
        [Fact]
        public void FormulaOfTheInputsWithPowerAndABadFormulaKeepsTheLastValue()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgMathSensor.dll", gv);
            // A random name per run keeps this formula file apart from any other one in the shared
            // folder.
            var name = Guid.NewGuid().ToString("N") + ".frm";
            try
            {
                // With A = 3 and B = 4 the formula gives 3 · 2 + 4² = 22, which checks that ^ is a
                // power: as exclusive or, 4 ^ 2 is 6 and the result would be 12.
                plgMathSensor.CalculationsForm.WriteFormula(name, "A*2+B^2");
                // The formula argument is the name of the formula file the plug-in reads; the
                // constants are A and B in that order.
                ServiceTick.Configure(gv, 0, name, 3, 4);
                Assert.Equal(22, ServiceTick.Run(plugin, gv, 0).Values[0].dfValue);

                // A formula that does not parse, and one with an unknown name, both leave the
                // output at the last good value 22.
                plgMathSensor.CalculationsForm.WriteFormula(name, "A*2+");
                Assert.Equal(22, ServiceTick.Run(plugin, gv, 0).Values[0].dfValue);
                plgMathSensor.CalculationsForm.WriteFormula(name, "A*NOSUCHNAME");
                Assert.Equal(22, ServiceTick.Run(plugin, gv, 0).Values[0].dfValue);
            }
            finally
            {
                // the plug-in joins its folder with backslashes: the same path as it wrote
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\EvteRex\Math\" + name);
            }
        }
    }

    [Collection("Plugins")]
    public class BiogasTests
    {
        [Fact]
        public void VolumesFromTheGasMeterAndResetStartsAgain()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgBiogas.dll", gv);
            // fermenter 1 l = sample 1 l (no headspace), meter ml, 2 kg dry matter, 50 Vol.%, 1.01325 bar, 20 °C
            var sensor = ServiceTick.Configure(gv, 0, "", 1, 0, 2, 1, 50, 1.01325f, 293.15f);
            // The meter reading rises by 1000 ml twice; the first reading is the zero point, so
            // the volume is (2500 − 500) ml = 2 l.
            foreach (var ml in new float[] { 500, 1500, 2500 })
            {
                // Parameter 1 holds the gas meter reading in ml.
                sensor.Parameter[1].dfParameter = ml;
                ServiceTick.Run(plugin, gv, 0);
            }
            Assert.Equal(2, sensor.Values[0].dfValue, 3);   // litres since the first reading
            // dry concentration 0.5 · p / (p − 2339 Pa steam at 20 °C), added as ΔV/n: 1/2 + 2/3 l
            var certain = 0.5 * 101325 / (101325 - 2339) * (1.0 / 2 + 2.0 / 3);
            Assert.Equal(certain, sensor.Values[1].dfValue, 3);
            // The third output is the second one divided by 2, the dry-matter figure configured
            // above.
            Assert.Equal(certain / 2, sensor.Values[2].dfValue, 3);

            // Reset zeroes all three outputs, and the next reading of 4000 ml becomes the new zero
            // point instead of adding 1500 ml.
            sensor.bReset = true;
            ServiceTick.Run(plugin, gv, 0);
            Assert.Equal(new float[] { 0, 0, 0 }, new[] { sensor.Values[0].dfValue, sensor.Values[1].dfValue, sensor.Values[2].dfValue });
            sensor.Parameter[1].dfParameter = 4000;
            ServiceTick.Run(plugin, gv, 0);
            Assert.Equal(0, sensor.Values[0].dfValue);       // the next reading is the new zero point
        }
    }

    [Collection("Plugins")]
    public class ExternalSoftsensorTests
    {
        [Fact]
        public void ScriptGetsTheInputsAsJsonAndAnswersTheOutputs()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgExternalSoftsensor.dll", gv);
            var script = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pl");
            // The Perl script reads one JSON line from standard input and prints A + B as A and A
            // · B as B, so the inputs 2 and 3 give 5 and 6.
            File.WriteAllText(script, "use JSON::PP; my $in = decode_json(<STDIN>); print encode_json({A => $in->{A} + $in->{B}, B => $in->{A} * $in->{B}});\n");
            // The plug-in finds the interpreter and the script through a JSON file in this folder,
            // named by the soft sensor's formula string.
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "ExternalSoftsensor");
            var name = Guid.NewGuid().ToString("N") + ".json";
            File.WriteAllText(Path.Combine(dir, name), JsonConvert.SerializeObject(new { InterpreterPath = "/usr/bin/perl", ScriptPath = script }));
            try
            {
                var sensor = ServiceTick.Configure(gv, 0, name, 2, 3);
                // Three outputs are asked for while the script answers only A and B.
                sensor.iValues = 3;
                ServiceTick.Run(plugin, gv, 0);
                Assert.Equal(5, sensor.Values[0].dfValue);
                Assert.Equal(6, sensor.Values[1].dfValue);
                Assert.True(float.IsNaN(sensor.Values[2].dfValue));   // the script did not answer C
            }
            finally
            {
                File.Delete(script);
                File.Delete(Path.Combine(dir, name));
            }
        }

        [Fact]
        public void ScriptWritingMuchToStandardErrorStillAnswers()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgExternalSoftsensor.dll", gv);
            var script = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pl");
            // more than a pipe holds (64 KiB) on standard error before the answer
            File.WriteAllText(script, "use JSON::PP; my $in = decode_json(<STDIN>); print STDERR 'x' x 200000; print encode_json({A => $in->{A}});\n");
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "ExternalSoftsensor");
            var name = Guid.NewGuid().ToString("N") + ".json";
            File.WriteAllText(Path.Combine(dir, name), JsonConvert.SerializeObject(new { InterpreterPath = "/usr/bin/perl", ScriptPath = script }));
            try
            {
                var sensor = ServiceTick.Configure(gv, 0, name, 2);
                sensor.iValues = 1;
                // The tick runs on a task, so a tick blocked on the script fails the wait instead
                // of hanging the test run.
                var tick = Task.Run(() => ServiceTick.Run(plugin, gv, 0));
                Assert.True(tick.Wait(TimeSpan.FromSeconds(30)));   // else the tick waits for the script for good
                // The script still answers A with the input 2 after all its standard error output.
                Assert.Equal(2, sensor.Values[0].dfValue);
            }
            finally
            {
                File.Delete(script);
                File.Delete(Path.Combine(dir, name));
            }
        }
    }

    [Collection("Plugins")]
    public class SequenceControlTests
    {
        /// <summary>
        /// Writes the sequence file back as running since minutesAgo minutes (start time in UTC)
        /// and sets its write time minutesAgo seconds after now, later for each larger value.
        /// </summary>
        private static void SaveRunning(string file, double minutesAgo)
        {
            var sequence = Sequence.Deserialize(file);
            sequence.Status.CurrentMode = Mode.Running;
            sequence.Status.StartTime = DateTime.UtcNow.AddMinutes(-minutesAgo);
            Sequence.Serialize(file, sequence);
            File.SetLastWriteTime(file, DateTime.Now.AddSeconds(minutesAgo));
        }

        [Fact]
        public void StartSwitchRunsTheStepsAndTheLastStepFinishes()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgSequenceControl.dll", gv);
            // SequenceControl.DataDirectory (that class is not touched here: under Mono its WPF window type does not load)
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "SEQ");
            Directory.CreateDirectory(directory);
            var name = Guid.NewGuid().ToString("N") + ".xml";
            var file = Path.Combine(directory, name);
            // Three steps of duration 1 with two outputs each; the checks below show the duration
            // counts in minutes: three minutes in all, a new step every minute.
            var steps = new List<OutputStep> { new OutputStep(1, new List<double> { 10, 1 }), new OutputStep(1, new List<double> { 20, 2 }), new OutputStep(1, new List<double> { 30, 3 }) };
            Sequence.Serialize(file, new Sequence(false) { Steps = steps });
            try
            {
                // the start switch (parameter 0) reads 1, the default "Equal 1.0"
                var sensor = ServiceTick.Configure(gv, 7, name, 1, 0, 0, 0);
                ServiceTick.Run(plugin, gv, 7);
                Assert.Equal(6, sensor.iValues);                  // status, 2 outputs, step, step and total minutes left
                Assert.Equal((float)Mode.Running, sensor.Values[0].dfValue);
                // First tick: step 0 with its outputs 10 and 1.
                Assert.Equal(new float[] { 10, 1, 0 }, new[] { sensor.Values[1].dfValue, sensor.Values[2].dfValue, sensor.Values[3].dfValue });
                Assert.Equal(3, sensor.Values[5].dfValue, 1);

                // 1.5 minutes in: step 1, with outputs 20 and 2 and 0.5 of its one minute left.
                SaveRunning(file, 1.5);
                ServiceTick.Run(plugin, gv, 7);
                Assert.Equal(new float[] { 20, 2, 1 }, new[] { sensor.Values[1].dfValue, sensor.Values[2].dfValue, sensor.Values[3].dfValue });
                Assert.Equal(0.5, sensor.Values[4].dfValue, 1);

                // 3.5 minutes is past the 3 minutes of all the steps, so the run has finished and
                // both outputs fall to 0.
                SaveRunning(file, 3.5);
                ServiceTick.Run(plugin, gv, 7);
                Assert.Equal((float)Mode.Finished, sensor.Values[0].dfValue);
                Assert.Equal(new float[] { 0, 0 }, new[] { sensor.Values[1].dfValue, sensor.Values[2].dfValue });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ASequenceWithoutStepsRunsWithZeroOutputs()
        {
            var gv = new Globalvars();
            var plugin = ServiceTick.Load("plgSequenceControl.dll", gv);
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "SEQ");
            Directory.CreateDirectory(directory);
            var name = Guid.NewGuid().ToString("N") + ".xml";
            var file = Path.Combine(directory, name);
            // A sequence whose step list is empty.
            Sequence.Serialize(file, new Sequence(false) { Steps = new List<OutputStep>() });
            try
            {
                var sensor = ServiceTick.Configure(gv, 7, name, 1, 0, 0, 0);
                ServiceTick.Run(plugin, gv, 7);
                // Marked as running since 1.5 minutes, past the end of a sequence that has no
                // steps.
                SaveRunning(file, 1.5);
                ServiceTick.Run(plugin, gv, 7);
                Assert.Equal(new float[] { 0, -1 }, new[] { sensor.Values[1].dfValue, sensor.Values[2].dfValue });   // the one output, no current step
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// After OK with an empty name the dialog must stay open and show one other form; once a
        /// name is typed, OK closes it with that name.
        /// </summary>
        [Fact]
        public void OkWithoutAFileNameKeepsTheNameDialogOpen()
        {
            // Written on the dialog thread and read only after Join.
            DialogResult result = DialogResult.None;
            string name = null;
            int boxes = 0, step = 0;
            var thread = new Thread(() =>
            {
                using (var dialog = new plgSequenceControl.EnterFileDialog())
                using (var closer = new System.Windows.Forms.Timer { Interval = 200 })
                using (var user = new System.Windows.Forms.Timer { Interval = 300 })
                {
                    var ok = (Button)dialog.Controls.Find("ctnOk", true)[0];
                    // Every 200 ms this closes the first open form other than the dialog and
                    // counts it.
                    closer.Tick += (s, e) =>
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form != dialog) { boxes++; form.Close(); return; }   // "invalid filename"
                        }
                    };
                    // a timer does not tick again before its tick returns: the name is typed after the box closed
                    user.Tick += (s, e) =>
                    {
                        // The first tick clicks OK with the name empty; the second, after the
                        // closer has closed the box, types run1 and clicks OK again.
                        if (step == 0) { step = 1; ok.PerformClick(); }   // OK with the name empty
                        else if (step == 1) { step = 2; dialog.Controls.Find("txtFilename", true)[0].Text = "run1"; ok.PerformClick(); }
                    };
                    closer.Start();
                    user.Start();
                    // ShowDialog runs the message loop that drives both timers and returns once
                    // the dialog closes.
                    result = dialog.ShowDialog();
                    name = dialog.FileName;
                }
            });
            // WinForms needs a single-threaded apartment for the dialog and its timers.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(30000));
            // Exactly one other form, the invalid-name box, may have been closed.
            Assert.Equal((DialogResult.OK, "run1", 1), (result, name, boxes));
        }
    }
}
