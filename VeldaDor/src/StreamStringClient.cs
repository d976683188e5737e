using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;

namespace VeldaDor
{
    /// <summary>
    /// This sends and receives messages over a named pipe. Each message is a 4-byte length in the
    /// machine's byte order, followed by that many bytes of UTF-16 text.
    /// </summary>
    public class StreamStringClient : IDisposable
    {
        /// <summary>
        /// This holds the size of an int, 4 bytes, and is used as the fixed width of the length
        /// prefix on both ends.
        /// </summary>
        private static readonly int integerByteLength = BitConverter.GetBytes(0).Length;
        private static ILog<StreamStringClient> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<StreamStringClient>>();

        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        private bool disposed = false;
        private IntPtr handle;
        private Component component = new();
        private NamedPipeClientStream namedPipeClientStream;
        private UnicodeEncoding streamEncoding = new();

        public StreamStringClient(NamedPipeClientStream ioStream)
        {
            namedPipeClientStream = ioStream;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The pipe is only dropped here, not disposed. Its owner stays responsible for
                    // closing it.
                    namedPipeClientStream = null;
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~StreamStringClient()
        {
            Dispose(false);
        }

        public string ReadString()
        {
            byte[] inBuffer = new byte[integerByteLength];
            for (int i = 0; i < integerByteLength; i++)
            {
                // ReadByte returns -1 at the end of the stream. Cast to byte that becomes 0xFF, so
                // a closed pipe gives a length of -1, which is not positive and falls through to
                // the Error result.
                inBuffer[i] = (byte)namedPipeClientStream.ReadByte();
            }

            //Get the actual length of the data.
            int len = BitConverter.ToInt32(inBuffer, 0);
            //there is an issue, that sometimes a Blank Server connection can be made. The
            //message pipe does not exist, however we still have the class. In this case
            //we just return the error.
            if (len > 0)
            {
                //Read the length of the actual data, which should now be available.
                using (MemoryStream inData = new MemoryStream())
                {
                    // The buffer is capped at 4096 bytes, so a large announced length does not
                    // allocate it all at once. The data is collected in the MemoryStream instead.
                    byte[] chunk = new byte[Math.Min(len, 4096)];
                    int remaining = len;
                    while (remaining > 0)
                    {
                        int read = namedPipeClientStream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                        // If the stream ends early the loop stops, and only the bytes received so
                        // far are decoded.
                        if (read <= 0)
                        {
                            break;
                        }
                        inData.Write(chunk, 0, read);
                        remaining -= read;
                    }

                    // GetBuffer can be longer than the data written, so the decode is limited to
                    // inData.Length.
                    return streamEncoding.GetString(inData.GetBuffer(), 0, (int)inData.Length);
                }
            }
            Log.Warning("Closed Pipe on ReadString:");
            // A zero, negative or unreadable length gives the text of the Error enum name instead
            // of an exception. Callers have to compare against that string.
            return PipeAgreement.NamedPipeStreamResult.Error.ToString();
        }

        public int WriteString(string outString)
        {
            // The prefix counts bytes, not characters. For example, "abc" is 6 bytes of UTF-16, so
            // the prefix is 6 and the return value is 10.
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            //Length of the data.
            byte[] lenBytes = BitConverter.GetBytes(outBuffer.Length);

            //The length of the string needs to be sent first, in fixed byte format.
            for (int i = 0; i < integerByteLength; i++)
            {
                namedPipeClientStream.WriteByte(lenBytes[i]);
            }

            namedPipeClientStream.Write(outBuffer, 0, outBuffer.Length);
            namedPipeClientStream.Flush();
            //return total length of the string + int length that was written.
            return outBuffer.Length + integerByteLength;
        }
    }
}
