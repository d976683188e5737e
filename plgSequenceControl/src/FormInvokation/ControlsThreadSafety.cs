/*
 * Runs an action on a control's UI thread, queueing it with BeginInvoke without waiting when
 * called from another thread.
 */
using System;
using System.Windows.Forms;

namespace FormInvokation
{
    public static class ControlsThreadSafety
    {
        public static void InvokeIfRequired<T>(this T c, Action<T> action) where T : Control
        {
            if (c.InvokeRequired)
            {
                c.BeginInvoke((Action)(() => action(c)));
            }
            else
            {
                action(c);
            }
        }
    }
}
