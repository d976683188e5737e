/*
 * Extension helpers for the Windows Forms export screen. They turn lists of check boxes into
 * Fermenter lists or yes/no tests, build export filenames from a timestamp or a save dialog's
 * chosen name, and average per-exporter progress into one percentage. Progress keeps its last
 * result in a static field shared by every caller. InvokeIfRequired runs an action on a control's
 * UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace BlueVisExport
{
    public static partial class Extensions
    {
        /// <summary>
        /// Holds the last computed average progress; Progress returns it again when a new
        /// calculation fails.
        /// </summary>
        private static int lastProgress;

        public static List<Fermenter> GetChecked(this List<CheckBox> checkboxList)
        {
            var returnValue = new List<Fermenter>();
            foreach (var checkBox in checkboxList)
            {
                if (checkBox.Checked)
                {
                    // Each checked box needs a non-null Tag, whose string form names the
                    // Fermenter.
                    returnValue.Add(new Fermenter(checkBox.Tag.ToString()));
                }
            }

            return returnValue;
        }

        public static bool IsChecked(this List<CheckBox> checkBoxList)
        {
            foreach (var checkBox in checkBoxList)
            {
                // Stops at the first checked box; an empty list gives false.
                if (checkBox.Checked) return true;
            }

            return false;
        }

        public static bool IsEnabled(this List<CheckBox> checkBoxList)
        {
            foreach (var checkBox in checkBoxList)
            {
                if (checkBox.Enabled) return true;
            }

            return false;
        }

        public static string ToFilename(this DateTime dateTime)
        {
            // The result is "BlueVis_Export_from_" followed by year, month, day, hour and minute,
            // joined by underscores; the replacements mainly turn the prefix's spaces into
            // underscores.
            return ("BlueVis Export from " + dateTime.ToString("yyyy_MM_dd_HH_mm")).Replace('.', '_').Replace(':', '_').Replace(' ', '_');
        }

        /// <summary>
        /// Creates a filename with a suffix.
        /// </summary>
        public static string Filename(this SaveFileDialog saveFileDialog, string appendix)
        {
            // GetExtension includes the dot, or is empty when there is no extension, so "a" with
            // suffix "x" becomes "a_x".
            string extension = Path.GetExtension(saveFileDialog.FileName);
            // The suffix goes only before the final extension, so "a.csv.csv" with suffix "x"
            // becomes "a.csv_x.csv".
            return saveFileDialog.FileName.Substring(0, saveFileDialog.FileName.Length - extension.Length) + "_" + appendix + extension;
        }
        /// <summary>
        /// Integer average of all exporter values, e.g. 50 and 25 sum to 75, and 75/2 gives 37.
        /// </summary>
        public static int Progress(this Dictionary<Exporter, int> progressDictionary)
        {
            var returnValue = 0;
            try
            {
                foreach (var value in progressDictionary.Values)
                {
                    returnValue += value;
                }

                // Logs only when the average rises, so repeated polls at the same value stay
                // quiet.
                if (returnValue/progressDictionary.Count > lastProgress)
                {
                    Exporter.Log.Debug($"ProgressSum:{returnValue} / progressDictCount: {progressDictionary.Count}  = {returnValue / progressDictionary.Count}");
                }

                lastProgress = returnValue / progressDictionary.Count;
            }
            catch (System.InvalidOperationException exception)
            {
                // Raised if the dictionary changes while it is being enumerated; lastProgress
                // keeps its old value.
                Exporter.Log.Warning("Progress could not be calculated", exception);
            }
            catch (System.Exception exception)
            {
                // An empty dictionary divides by zero and lands here, returning the previous
                // value.
                Exporter.Log.Error("Progress could not be calculated", exception);
            }
            return lastProgress;
        }
        /// <summary>
        /// Utility extension to check if InvokeRequired, then call action if it is or direct otherwise
        /// Example use:
        /// <code>
        /// ((Control)sender).InvokeIfRequired(c => c.Visible = false);
        /// </code>
        /// </summary>
        /// <param name="c">the control to set</param>
        /// <param name="action">the action to perform</param>
        public static void InvokeIfRequired<T>(this T c, Action<T> action) where T : Control
        {
            if (c.InvokeRequired)
            {
                // BeginInvoke queues the action on the UI thread and returns without waiting, so
                // the change happens later.
                c.BeginInvoke(new Action(() => action.Invoke(c)));
            }
            else
            {
                action.Invoke(c);
            }
        }
    }
}
