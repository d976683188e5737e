/*
 * Sends and reads strings over one end of a named pipe, framing each as a 4-byte length in
 * BitConverter's byte order followed by UTF-16 little-endian bytes. Only one of the two stream
 * fields is set, by whichever constructor was called, and each method branches on whether the
 * server field is non-null. The pipe carries tag requests this way, while replies use OpcValue's
 * own binary layout.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace OpcClientWrapper
{
    internal class StreamString
    {
        private readonly NamedPipeServerStream namedPipeServerStream;
        private readonly NamedPipeClientStream namedPipeClientStream;

        private readonly UnicodeEncoding streamEncoding = new UnicodeEncoding();
        /// <summary>
        /// Byte count of an Int32, which is 4.
        /// </summary>
        private static readonly int integerByteLength = BitConverter.GetBytes(0).Length;

        public StreamString(NamedPipeServerStream ioStream)
        {
            this.namedPipeServerStream = ioStream;
        }

        public StreamString(NamedPipeClientStream ioStream)
        {
            this.namedPipeClientStream = ioStream;
        }

        public string ReadString()
        {
            var byteLengthArray = new byte[integerByteLength];
            byte[] buffer;

            if (namedPipeServerStream != null)
            {
                for (int ii = 0; ii < integerByteLength; ii++)
                {
                    // ReadByte returns -1 at end of stream, which casts to 255; four such bytes
                    // give a length of -1, so ReadBytes throws IOException.
                    byteLengthArray[ii] = (byte)namedPipeServerStream.ReadByte();
                }

                buffer = ReadBytes(namedPipeServerStream, BitConverter.ToInt32(byteLengthArray, 0));
            } else
            {
                for (int ii = 0; ii < integerByteLength; ii++)
                {
                    byteLengthArray[ii] = (byte)namedPipeClientStream.ReadByte();
                }

                buffer = ReadBytes(namedPipeClientStream, BitConverter.ToInt32(byteLengthArray, 0));
            }

            return this.streamEncoding.GetString(buffer);
        }

        /// <summary>
        /// Reads exactly length bytes in chunks of at most 4096, because Read may return fewer
        /// bytes than requested. A length of zero skips the loop and returns an empty array.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int length)
        {
            if (length < 0)
            {
                throw new IOException("Invalid string length received.");
            }

            using (MemoryStream memory = new MemoryStream())
            {
                byte[] chunk = new byte[Math.Min(length, 4096)];
                int remaining = length;

                while (remaining > 0)
                {
                    int read = stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                    if (read <= 0)
                    {
                        throw new EndOfStreamException();
                    }

                    memory.Write(chunk, 0, read);
                    remaining -= read;
                }

                return memory.ToArray();
            }
        }

        public int WriteString(string outString)
        {
            // "close" encodes to 10 bytes, so the prefix holds 10 and the method returns 14.
            byte[] outBuffer = this.streamEncoding.GetBytes(outString);
            byte[] outByteLengthArray = BitConverter.GetBytes(outBuffer.Length);

            if (namedPipeServerStream != null)
            {
                for (int ii = 0; ii < integerByteLength; ii++)
                {
                    namedPipeServerStream.WriteByte(outByteLengthArray[ii]);
                }

                namedPipeServerStream.Write(outBuffer, 0, outBuffer.Length);
                namedPipeServerStream.Flush();
            } else
            {
                for (int ii = 0; ii < integerByteLength; ii++)
                {
                    namedPipeClientStream.WriteByte(outByteLengthArray[ii]);
                }

                namedPipeClientStream.Write(outBuffer, 0, outBuffer.Length);
                namedPipeClientStream.Flush();
            }

            return outBuffer.Length + integerByteLength;
        }
    }
}
