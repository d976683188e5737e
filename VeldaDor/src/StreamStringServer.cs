/*
 * Exchanges strings over a server-side named pipe as framed messages. Each message is a header
 * holding the byte length as a four-byte int in machine byte order, followed by that many bytes of
 * UTF-16 little-endian text. ReadString and WriteString both work on the stream given to the
 * constructor, and neither opens, connects or closes it. Both swallow failures: a failed read
 * returns an empty string, the same as an empty message, and a failed write returns 0.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace VeldaDor
{
    public class StreamStringServer
    {
        /// <summary>
        /// BitConverter.GetBytes of an int gives four bytes, so this is 4.
        /// </summary>
        private static readonly int integerByteLength = BitConverter.GetBytes(0).Length;
        private const int readChunkSize = 4096;
        /// <summary>
        /// UnicodeEncoding with default settings is UTF-16 little-endian, and GetBytes adds no byte
        /// order mark, so "abc" becomes 6 bytes.
        /// </summary>
        private readonly UnicodeEncoding streamEncoding = new UnicodeEncoding();

        private static ILog<StreamStringServer> Log { get; } = LogProvider.GetLogger().GetService<ILog<StreamStringServer>>();
        private NamedPipeServerStream namedPipeServerStream;

        /// <summary>
        /// Counts ReadString calls; every debugInterval calls, debugSpan gets the time since the
        /// previous mark and the count restarts at zero.
        /// </summary>
        private uint debugCounter;
        private DateTime debugStartDate = DateTime.UtcNow;
        private int debugInterval = 200;
        private TimeSpan debugSpan;

        public StreamStringServer(NamedPipeServerStream ioStream)
        {
            namedPipeServerStream = ioStream;
        }

        public string ReadString()
        {
            try
            {
                debugCounter++;
                if (debugCounter % debugInterval == 0)
                {
                    debugSpan = DateTime.UtcNow - debugStartDate;
                    debugStartDate = DateTime.UtcNow;
                    debugCounter = 0;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unknown Exception in ReadString:", ex);
                Log.Debug(ex.Message + ex.StackTrace);
            }

            try
            {
                // The header is read one byte at a time, blocking until all four bytes have come.
                var readByteHeaderSize = new byte[integerByteLength];
                for (var i = 0; i < integerByteLength; i++)
                {
                    readByteHeaderSize[i] = (byte)namedPipeServerStream.ReadByte();
                }

                int messageSize = BitConverter.ToInt32(readByteHeaderSize, 0);
                // A size of zero or below means there is no payload and yields "".
                if (messageSize <= 0)
                {
                    return string.Empty;
                }

                // The payload is read in chunks of at most 4096 bytes: a 10000-byte message takes
                // reads of 4096, 4096 and 1808. A Read that returns 0 stops early, and only what
                // has arrived is decoded.
                var buffer = new byte[Math.Min(messageSize, readChunkSize)];
                using (var received = new MemoryStream())
                {
                    while (received.Length < messageSize)
                    {
                        int toRead = (int)Math.Min(buffer.Length, messageSize - received.Length);
                        int count = namedPipeServerStream.Read(buffer, 0, toRead);
                        if (count <= 0)
                        {
                            break;
                        }

                        received.Write(buffer, 0, count);
                    }

                    // GetBuffer can be longer than the data written, so decoding is bounded by
                    // Length.
                    return streamEncoding.GetString(received.GetBuffer(), 0, (int)received.Length);
                }
            }
            catch (StackOverflowException ex)
            {
                Log.Information("StackOverFlow Exception: ", ex);
                Log.Debug(ex.Message + ex.StackTrace);
                return string.Empty;
            }
            catch (ObjectDisposedException ex)
            {
                Log.Verbose(ex.Message + ex.StackTrace);
                return string.Empty;
            }
            catch (Exception ex)
            {
                Log.Warning("ReadString from Pipe failed", ex);
                return string.Empty;
            }
        }

        public int WriteString(string outString)
        {
            try
            {
                // Null, empty or whitespace-only strings are not sent and return 0.
                if (string.IsNullOrWhiteSpace(outString))
                {
                    Log.Debug("Can Not WriteString with empty String");
                    return 0;
                }

                byte[] inBuffer = streamEncoding.GetBytes(outString);
                var inByteHeader = BitConverter.GetBytes(inBuffer.Length);
                if (inBuffer.Length == 0)
                {
                    return inBuffer.Length;
                }

                for (var i = 0; i < integerByteLength; i++)
                {
                    namedPipeServerStream.WriteByte(inByteHeader[i]);
                }

                namedPipeServerStream.Write(inBuffer, 0, inBuffer.Length);
                namedPipeServerStream.Flush();

                // Returns the payload plus the header: "abc" gives 6 + 4 = 10.
                return inBuffer.Length + integerByteLength;
            }
            catch (System.IndexOutOfRangeException ex)
            {
                Log.Debug(ex.Message + ex.StackTrace);
                return 0;
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message + ex.StackTrace);
                Log.Warning(ex.StackTrace, ex);
                return 0;
            }
        }
    }
}
