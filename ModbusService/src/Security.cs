/*
 * Reads the license state from a hardware key through the SGLock API. CheckDongle authenticates
 * with the key, reads its product and serial numbers, then tests 16 function slots by challenge
 * and response. It turns the enabled slots into a SoftwareKeyState with a fermenter limit and
 * flags, and stores the key serial number in gDongleID. The Dispose pattern releases the Component
 * and closes the handle field once.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    /// <summary>
    /// Security class for license key
    /// </summary>
    public class Security : IDisposable
    {
        #region log

        private static readonly ILog<Security> Log = LogProvider.GetLogger().GetService<ILog<Security>>();

        #endregion log

        [DllImport("Kernel32", EntryPoint = "CloseHandle")]
        private static extern bool CloseHandle(IntPtr handle);

        #region Variables and Properties

        /// <summary>
        /// EvteRex authentication code
        /// </summary>
        public uint[] AuthentCode = new uint[12] { 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000, 0x00000000 };

        #endregion Variables and Properties

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize keeps the finalizer from running Dispose(false) again after an
            // explicit Dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly Component component = new Component();
        private IntPtr handle;
        
        private bool disposed;
        /// <summary>
        /// Guarded by disposed, so repeated calls do nothing. The Component is released only on the
        /// explicit path, while the handle is closed on both the explicit and the finalizer path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }

        ~Security()
        {
            Dispose(false);
        }

        //======================================================
        //  Checks the copy-protection
        //======================================================
        /// <summary>
        /// Check copy-protection
        /// </summary>
        /// <returns></returns>
        public SoftwareKeyState CheckDongle()
        {
            var l_ulSize = new uint[1];
            var l_ulDongleNo = new uint[1];
            bool[] l_bFunctions = new bool[16];
            bool l_bLicense = true;
            // A failed authentication is logged with its return code and clears l_bLicense. The
            // later calls are still made, but once l_bLicense is false their results change
            // nothing.
            var result = (int)SGLock.SglAuthent(AuthentCode);
            if (result != (int)SglReturnType.SGLERR_OK)
            {
                Log.Information("Dongle Error: Communication with dll: Error no. rc=" + result);
                l_bLicense = false;
            }

            // SglReadProductId writes into l_ulSize[0], which is then passed as the first argument
            // of SglReadSerialNumber and of every SglCryptLock call.
            result = (int)SGLock.SglReadProductId(l_ulSize);
            if (result != (int)SglReturnType.SGLERR_OK & l_bLicense)
            {
                l_bLicense = false;
            }

            result = (int)SGLock.SglReadSerialNumber(l_ulSize[0], l_ulDongleNo);
            if (result != (int)SglReturnType.SGLERR_OK & l_bLicense)
            {
                l_bLicense = false;
            }

            // For each slot i from 0 to 15, a random 64-bit challenge is processed by SglCryptLock
            // on the key for slot i. A copy is enciphered locally by SglTeaEncipher with
            // gKey.Keys[i].Keys, and equal results enable function i. When l_bLicense is false,
            // all 16 slots stay false.
            for (uint i = 0; i < 16; i++)
            {
                if (l_bLicense)
                {
                    var l_ulsInput = new uint[2];
                    var l_ulsOutput = new uint[2];
                    var l_ulsCrypt = new uint[2];
                    var randomBytes = new byte[8];
                    using (var rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(randomBytes);
                    }
                    l_ulsInput[0] = BitConverter.ToUInt32(randomBytes, 0);
                    l_ulsInput[1] = BitConverter.ToUInt32(randomBytes, 4);
                    l_ulsOutput[0] = l_ulsInput[0];
                    l_ulsOutput[1] = l_ulsInput[1];
                    l_ulsCrypt[0] = l_ulsInput[0];
                    l_ulsCrypt[1] = l_ulsInput[1];
                    result = (int)SGLock.SglCryptLock(l_ulSize[0], i, 0, 1, l_ulsOutput);
                    SGLock.SglTeaEncipher(l_ulsCrypt, l_ulsCrypt, BlueService.globalVariables.gKey.Keys[i].Keys);
                    if (l_ulsCrypt[0] != l_ulsOutput[0] || l_ulsCrypt[1] != l_ulsOutput[1])
                    {
                        l_bFunctions[i] = false;
                    }
                    else
                    {
                        l_bFunctions[i] = true;
                    }
                }
            }

            var state = new SoftwareKeyState();
            if (l_bLicense)
            {
                state.bLog = true;
            }
            else
            {
                state.bLog = false;
            }

            state.iFermenter = 0;

            // Only slots 0 to 5 carry the fermenter limit, and the highest enabled one wins: slots
            // 0 and 2 enabled give (2 + 1) * 4 = 12, and slot 5 gives 24.
            for (int i = 0; i < 6; i++)
            {
                if (l_bFunctions[i])
                {
                    //iFermenter = 0 -> 4 Fermenter in License
                    //iFermenter = 1 -> 8 Fermenter in License
                    //iFermenter = 2 -> 12 Fermenter in License
                    //and so on....
                    state.iFermenter = (i + 1) * 4;
                }
            }

            // With no fermenter slot enabled, which includes every failed check, iFermenter ends
            // as 1 instead of 0.
            if (state.iFermenter == 0)
            {
                state.iFermenter++;
            }
            else
            {
                state.bOPC = true;
            }

            // Slot 14 gives bOUR and slot 15 gives bOPC, and that is the value bOPC holds on
            // return.
            state.bOUR = l_bFunctions[14];
            state.bOPC = l_bFunctions[15];

            // l_ulDongleNo[0] starts at 0 and holds whatever SglReadSerialNumber wrote, so
            // gDongleID is 0 if that call left it untouched.
            BlueService.globalVariables.gDongleID = l_ulDongleNo[0];
            return state;
        }
    }
}
