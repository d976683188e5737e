/*
 * Scoped cursor change for a using block: construction sets the application-wide
 * Mouse.OverrideCursor, using the wait cursor when none is given, and Dispose removes the
 * override.
 */
using System;
using System.Windows.Input;

namespace BlueVIS_GUI
{
    public class OverrideCursor : IDisposable
    {
        Cursor defaultWaitCursor = Cursors.Wait;
        public OverrideCursor(Cursor changeToCursor = null)
        {
            if (changeToCursor == null)
            {
                changeToCursor = defaultWaitCursor;
            }
            Mouse.OverrideCursor = changeToCursor;
        }

        public void Dispose()
        {
            // Resets to null rather than to any earlier override, so with nested scopes the
            // override ends when the inner one is disposed.
            Mouse.OverrideCursor = null;
        }
    }
}
