/*
 * Holds sixteen dongle key entries, created in the constructor, together with a Component and a
 * native handle that are released through the standard dispose pattern.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VeldaDor
{
    public class Keyfield : IDisposable
    {
        private IntPtr handle;
        private bool disposed;

        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);
        private readonly Component component = new Component();

        public Donglekeys[] Keys = new Donglekeys[16];

        public Keyfield()
        {
            for (int i = 0; i < 16; i++)
            {
                Keys[i] = new Donglekeys();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes a second call do nothing; the Component is released only on an
        /// explicit Dispose, while the handle is closed on both that path and the finalizer path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.component.Dispose();
                }
                Keyfield.CloseHandle(this.handle);
                this.handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~Keyfield()
        {
            this.Dispose(false);
        }
    }
}
