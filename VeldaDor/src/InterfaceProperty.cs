/*
 * Holds the connection settings for one interface slot, plus helpers that use the port name to
 * find slots in arrays of CommInterface: an exact name match finds a slot, and an empty name marks
 * it free. Clone copies settings between instances, GetInterfaceType maps a name to the enum, and
 * the dispose pattern releases a component and a native handle once.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VeldaDor
{
    /// <summary>
    /// Settings for one interface. The constructor defaults are an empty port name, which marks the
    /// slot as free, and 2 stop bits.
    /// </summary>
    public class InterfaceProperty : IDisposable
    {
        private IntPtr handle;
        private bool disposed;
        public InterfaceType iIntType;
        public string stComPortName;
        public string stIP;
        public int iPort;
        public int iParity;
        public int iStoppbits;
        public int iBaudrate;
        public bool Enabled;
        public char[] byDOngleID;

        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);
        private readonly Component component = new Component();

        public InterfaceProperty()
        {
            this.iIntType = InterfaceType.none;
            this.stComPortName = "";
            this.stIP = "0.0.0.0";
            this.iPort = 80;
            this.iParity = 0;
            this.iBaudrate = 0;
            this.Enabled = false;
            this.byDOngleID = new char[]
            {
                '1',
                '2',
                '3',
                '4',
                '5',
                '6',
                '7',
                '8',
                '9',
                '0',
                '1',
                '2',
                '3',
                '4',
                '5',
                '6'
            };
            this.iStoppbits = 2;
        }
               
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The dongle ID is cleared on both the Dispose and finalizer paths. The component
                // is disposed only when called from Dispose, because a finalizer must not touch
                // other managed objects.
                this.byDOngleID = null;
                if (disposing)
                {
                    this.component.Dispose();
                }
                // CloseHandle runs on both paths; resetting the handle and setting the disposed
                // flag make any later Dispose call do nothing.
                InterfaceProperty.CloseHandle(this.handle);
                this.handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~InterfaceProperty()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// The dongle ID array is shared by reference, not copied.
        /// </summary>
        public static void Clone(InterfaceProperty Input, ref InterfaceProperty Output)
        {
           // Output must already be a non-null instance. The handle, the component and the
           // disposed flag are not copied, so each instance keeps its own.
           Output.iIntType = Input.iIntType;
           Output.stComPortName = Input.stComPortName;
           Output.stIP = Input.stIP;
           Output.iPort = Input.iPort;
           Output.iParity = Input.iParity;
           Output.iBaudrate = Input.iBaudrate;
           Output.Enabled = Input.Enabled;
           Output.byDOngleID = Input.byDOngleID;
           Output.iStoppbits = Input.iStoppbits;
        }

        public static InterfaceType GetInterfaceType(string stInterface)
        {
            // This TryParse overload is case-sensitive and also accepts numeric strings, which
            // yield that value even when it is not a named member; a misspelled name or null falls
            // back to none.
            if (Enum.TryParse<InterfaceType>(stInterface, out var retInter))
                return retInter;

            return InterfaceType.none;
        }

        /// <summary>
        /// Returns the last index below iNoOfInts whose port name equals stName, or -1 if none
        /// matches.
        /// </summary>
        public static int SearchInterface(CommInterface[] Interfaces, int iNoOfInts, string stName)
        {
            int retval = -1;
            for (int i = 0; i < iNoOfInts; i++)
            {
                // Every element below iNoOfInts must be non-null and have a Config, and iNoOfInts
                // must not exceed the array length, or an exception is thrown.
                if (Interfaces[i].Config.stComPortName == stName)
                {
                    retval = i;
                }
            }
            return retval;
        }

        /// <summary>
        /// Scans downward but keeps overwriting the result, so it returns the lowest free index;
        /// -1 means no free slot.
        /// </summary>
        public static int GetFreeInterface(CommInterface[] Interfaces, int iNoOfInts)
        {
            int retval = -1;
            for (int i = iNoOfInts - 1; i >= 0; i--)
            {
                // Only the exact empty string counts as free; a null port name compares unequal
                // and is treated as in use.
                if (Interfaces[i].Config.stComPortName == "")
                {
                    retval = i;
                }
            }
            return retval;
        }
    }
}
