/*
 * Decrypts a byte blob with AES under a key built from a numeric ID, parses the resulting text
 * into five entries of a type character and a two-digit version, and answers whether a requested
 * type and minimum version is present. Decryptfunction yields the plain string or the sentinel
 * "Error". CheckVersion turns that string into keyelement slots, and fills blank slots when it
 * gets the sentinel. checkKey runs CheckVersion on a fresh five-slot array and scans the result.
 * Donglekeys separately holds four unsigned segments copied from a SerialKey. Failures in
 * decryption and in parsing each entry are logged as warnings rather than thrown.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace VeldaDor
{
    /// <summary>
    /// One parsed entry, a type character and a version number, which also follows the dispose
    /// pattern for a native handle and an owned Component.
    /// </summary>
    public class keyelement : IDisposable
    {
        private IntPtr handle;
        private bool disposed;

        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);

        private readonly Component component = new Component();

        public char Type;
        public int iVersion;

#region IDisposable Members

        // Implement IDisposable.

        public void Dispose()
        {
            Dispose(true);

            // After an explicit Dispose the finalizer has nothing left to do, so it is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes this run at most once. The Component is released only on an
        /// explicit Dispose, while the handle is closed on both the explicit and the finalizer
        /// paths and then zeroed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // For things that can be disposed
                    component.Dispose();
                }

                CloseHandle(handle);
                handle = IntPtr.Zero;

                disposed = true;
            }
        }
#endregion

        /// <summary>
        /// Passes false so the managed Component, which may already have been finalized, is not
        /// touched.
        /// </summary>
        ~keyelement()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// A blank entry is a space type with version 0, which CheckVersion uses for the "Error"
        /// case.
        /// </summary>
        public keyelement()
        {
            this.Type = ' ';
            this.iVersion = 0;
        }

        /// <summary>
        /// Copies only the two data fields into an existing Output, which must be non-null; the
        /// handle and disposal state are not copied.
        /// </summary>
        public static void Clone(keyelement Input, ref keyelement Output)
        {
            Output.iVersion = Input.iVersion;
            Output.Type = Input.Type;
        }
    }

    public class Cryptokey
    {
        private static ILog<Cryptokey> Log { get; } = LogProvider.GetLogger().GetService<ILog<Cryptokey>>();

        /// <summary>
        /// Returns true when any of the five slots has the same type as Key and a version of at
        /// least Key.iVersion. For example, slot ('A', 12) satisfies a request for ('A', 10) but
        /// not ('A', 13) or ('B', 5). Slots left null by a parse failure are skipped.
        /// </summary>
        public static bool checkKey(string original, keyelement Key)
        {
            keyelement[] result = new keyelement[5];
            bool bRes = false;
            CheckVersion(original, ref result);

            for (int i = 0; i < 5; i++)
            {
                if (result[i] != null)
                {
                    if (result[i].Type == Key.Type && result[i].iVersion >= Key.iVersion)
                    {
                        bRes = true;
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// Reads original as five groups of three characters: a type character, then two decimal
        /// digits giving the version, so "A12B05" fills slot 0 with ('A', 12) and slot 1 with ('B',
        /// 5). KeyResult must hold at least five slots and original must be non-null. A group that
        /// is missing, or whose first digit is not numeric, is logged and its slot is not assigned.
        /// </summary>
        public static void CheckVersion(string original, ref keyelement[] KeyResult)
        {
            // Matches the sentinel that Decryptfunction returns on any failure.
            if (original != "Error")
            {
                char[] values = original.ToCharArray();
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        KeyResult[i] = new keyelement
                        {
                            Type = values[i * 3],
                            iVersion = int.Parse(values[(i * 3) + 1].ToString()) * 10,
                        };
                        // Adds the units digit to the tens set above, so '1' then '2' gives 10 + 2
                        // = 12.
                        KeyResult[i].iVersion += int.Parse(values[(i * 3) + 2].ToString());
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Cryptokey CheckVersion Error", e);
                    }

                }
            }
            else
            {
                // In the sentinel case all five slots become blank entries (' ', 0), so checkKey
                // can then succeed only for type ' ' with version 0 or lower.
                for (int i = 0; i < 5; i++)
                {
                    KeyResult[i] = new keyelement();
                }
            }
        }

        /// <summary>
        /// Returns the decrypted bytes as ASCII text. If any step throws, it returns "Error"
        /// instead, which CheckVersion recognises.
        /// </summary>
        public static string Decryptfunction(byte[] original, int iID)
        {
            string result = "Error";

            try
            {
                using (Aes myRijndael = Aes.Create())
                {
                    myRijndael.BlockSize = 128;
                    myRijndael.KeySize = 128;

                    // The key is the prefix followed by iID padded to six digits, so 42 becomes
                    // "000042". Its ASCII bytes must total 16 to fit the 128-bit key size.
                    string str = "KEY_PREFIX" + iID.ToString("000000");
                    myRijndael.Key = Encoding.ASCII.GetBytes(str);
                    myRijndael.IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");

                    byte[] decrypt = DecryptStringFromBytes_Aes(original, myRijndael.Key, myRijndael.IV);
                    result = Encoding.ASCII.GetString(decrypt);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Cryptokey Decryptfunction Error", ex);
                result = "Error";
            }
            return result;
        }

        /// <summary>
        /// Counterpart of DecryptStringFromBytes_Aes: reads the bytes as ASCII text and writes them
        /// through a StreamWriter into an AES encrypting stream. Empty input is rejected.
        /// </summary>
        private static byte[] EncryptStringToBytes_Aes(byte[] plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length == 0)
            {
                throw new ArgumentNullException("plainText");
            }
            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length == 0)
            {
                throw new ArgumentNullException("IV");
            }
            byte[] encrypted;
            // Create an Aes object
            // with the specified key and IV.
            using (Aes rijAlg = Aes.Create())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            string oo = Encoding.ASCII.GetString(plainText);
                            swEncrypt.Write(oo);
                        }
                        // Taken only after the writer is disposed, which also closes the
                        // CryptoStream and writes its final padded block; reading earlier would
                        // miss that block.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        /// <summary>
        /// Uses the Aes defaults, CBC with PKCS7 padding, under the given key and IV, reads the
        /// plaintext as text and returns it re-encoded as ASCII. A failed padding check surfaces as
        /// an exception, which Decryptfunction catches.
        /// </summary>
        private static byte[] DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException("cipherText");
            }
            if (Key == null || Key.Length == 0)
            {
                throw new ArgumentNullException("Key");
            }
            if (IV == null || IV.Length == 0)
            {
                throw new ArgumentNullException("IV");
            }

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes rijAlg = Aes.Create())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            // Characters outside ASCII become '?' here.
            return Encoding.ASCII.GetBytes(plaintext);
        }

        private static string ByteArrayToString(byte[] ba)
        {
            // Gives uppercase hex without separators, so {0x1F, 0xA0} becomes "1FA0".
            return BitConverter.ToString(ba).Replace("-", "");
        }

        /// <summary>
        /// Inverse of ByteArrayToString: each pair of hex digits becomes one byte, so "1FA0" gives
        /// {0x1F, 0xA0}. An odd-length string throws on the last, single-character pair.
        /// </summary>
        private static byte[] StringToByteArray(string hex)
        {
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }
    }

    /// <summary>
    /// Holds four unsigned segments, either all zero or copied in order from a SerialKey's Segment0
    /// to Segment3.
    /// </summary>
    public class Donglekeys
    {
        public uint[] Keys = new uint[4];

        public Donglekeys()
        {
            for (int i = 0; i < 4; i++)
            {
                Keys[i] = 0;
            }
        }

        public Donglekeys(SerialKey serialKey)
        {
            Keys[0] = serialKey.Segment0;
            Keys[1] = serialKey.Segment1;
            Keys[2] = serialKey.Segment2;
            Keys[3] = serialKey.Segment3;
        }
    }
}
