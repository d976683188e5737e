/*
 * Tests the key-input parser, the key-file reader, the service tool's sensor-state text and forms,
 * and the setup helper's config restructure. Message boxes and forms run on STA threads of their
 * own, while the test thread waits on Join and then rethrows any failure. All classes share the
 * "Tools" collection, so these threads and AppDomains never overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using KeyManager;
using Xunit;

namespace Tests.Tools
{
    /// <summary>
    /// Parallel runs are disabled because Application.OpenForms is process-wide, so a form opened
    /// by another test could be counted and closed by MessageBoxesWhile's timer.
    /// </summary>
    [CollectionDefinition("Tools", DisableParallelization = true)]
    public class ToolsCollection
    {
    }

    [Collection("Tools")]
    public class KeyInputTests
    {
        // ValidateInput shows "Invalid Key." in a message box; this runs the action on a thread of
        // its own, as a form's, and closes each box it opens.
        private static int MessageBoxesWhile(Action action)
        {
            int shown = 0;
            Exception failure = null;
            var thread = new Thread(() =>
            {
                var timer = new Timer { Interval = 200 };
                // The timer lives on the action's thread, so Tick fires only while that thread
                // pumps messages, which is while a modal box runs its loop inside action; each
                // tick closes at most one form.
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        shown++;
                        form.Close();
                        break;
                    }
                };
                timer.Start();
                try { action(); }
                catch (Exception ex) { failure = ex; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A box left open would block forever, so the 30-second join turns a hang into a
            // failed assertion.
            Assert.True(thread.Join(30000));
            if (failure != null)
            {
                throw failure;
            }
            return shown;
        }

        [Fact]
        public void PastedKeyWithItsLabelSplitsIntoFourParts()
        {
            List<string> parts = null;
            // Zero boxes means the label before the colon is dropped and lower-case hex such as
            // "0000000b" is accepted.
            Assert.Equal(0, MessageBoxesWhile(() =>
                parts = LicenceManagerTools.ValidateInput("Fermenter Key 5-8: 0000000A 0000000b 0000000C 0000000D")));
            Assert.Equal(new[] { "0000000A", "0000000b", "0000000C", "0000000D" }, parts);
        }

        [Theory]
        [InlineData("0000000A 0000000B 0000000C 000000D")]
        [InlineData("0000000A 0000000B 0000000G 0000000D")]
        public void PastedKeyWithAWrongPartIsRefused(string input)
        {
            // The list starts non-null, so the Null assertion proves ValidateInput itself returned
            // null.
            List<string> parts = new List<string>();
            Assert.Equal(1, MessageBoxesWhile(() => parts = LicenceManagerTools.ValidateInput(input)));
            Assert.Null(parts);
        }
    }

    [Collection("Tools")]
    public class KeyFileTests
    {
        private static string WriteKeyFile(string name, string content)
        {
            // A fresh GUID folder lets the file keep its exact name, which License reads for the
            // serial and description.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void KeyFileGivesSlotSerialDescriptionAndParts()
        {
            string path = WriteKeyFile("4711_Fermenter_2.key",
                LicenceManagerTools.KeyEncoder("0000000A 0000000B\r0000000C 0000000D"));
            var license = new License(path);
            Assert.True(license.IsValid);
            Assert.Equal(1, license.KeyNumber);
            Assert.Equal(4711, license.SerialNumber);
            Assert.Equal("Fermenter 2", license.Description);
            // Hex A to D give 10 to 13.
            Assert.Equal(new uint[] { 10, 11, 12, 13 }, license.KeyPartsInt);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void KeyFileWithoutBase64IsNotValid()
        {
            // Unencoded text with a correct name is still not valid.
            string plain = WriteKeyFile("4711_OPC_16.key", "0000000A 0000000B 0000000C 0000000D");
            Assert.False(new License(plain).IsValid);
            Directory.Delete(Path.GetDirectoryName(plain), true);
        }
    }

    [Collection("Tools")]
    public class ServiceToolTests
    {
        private static string StatesText(int states)
        {
            // GetMethod with only a name finds public members, and Invoke with a null target calls
            // a static method.
            MethodInfo convert = typeof(ServiceTool.ServiceToolMainForm).Assembly.GetType("ServiceTool.Helper")
                .GetMethod("ConvertSensorStatesToString");
            return (string)convert.Invoke(null, new object[] { states });
        }

        [Fact]
        public void SensorStateBitsBecomeOneLineEach()
        {
            // 1|32|128 is 161; each set bit adds CRLF, a tab and its text, so the result starts
            // with a separator. The lines follow the bits from low to high.
            Assert.Equal("\r\n\tWorking\r\n\tHeating up\r\n\tAt least 1 incompatible cartridge in use", StatesText(1 | 32 | 128));
            Assert.Equal("\r\n\tCartridge with less than 1 month Lifetime\r\n\t1-point calibration requested", StatesText(2 | 8 | 256));
            // No bits set gives an empty string, not null.
            Assert.Equal("", StatesText(0));
        }

        // Runs a form as the programs do (Application.Run on its own thread) and checks it once shown.
        private static void Shown(Func<Form> create, Action<Form> check)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                // The form is built on the thread that runs it, because WinForms controls belong
                // to their creating thread.
                Form form = create();
                form.Shown += (s, e) =>
                {
                    try { check(form); }
                    catch (Exception ex) { failure = ex; }
                    // Closing the only form ends Application.Run, which lets the thread finish and
                    // the Join return.
                    form.Close();
                };
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(30000));
            if (failure != null)
            {
                throw failure;
            }
        }

        [Fact]
        public void MainFormListsTheSensorsAndDetailsShowsOne()
        {
            var gv = new VeldaDor.Globalvars();
            gv.gSinglesensor[0].stName = "pH1";
            gv.gSinglesensor[0].iSensorID = 4242;
            gv.gBlueVary[0].Controller.stName = "Vary1";
            gv.gBlueVary[0].Controller.iSensorState = 1 | 32;
            Shown(() => new ServiceTool.ServiceToolMainForm(ref gv), form =>
            {
                // This assumes the list box is the form's first control.
                var names = ((ListBox)form.Controls[0]).Items.Cast<object>().Select(o => o.ToString()).ToList();
                Assert.Contains("pH1", names);
                Assert.Contains("Vary1", names);
            });
            Shown(() => new ServiceTool.Details(gv, "Vary1"), form =>
                Assert.Contains("Sensor State: \n\tWorking\n\tHeating up", form.Controls[0].Text.Replace("\r\n", "\n")));
            Shown(() => new ServiceTool.Details(gv, "pH1"), form =>
                Assert.Contains("Sensor ID: 4242", form.Controls[0].Text));
        }
    }

    [Collection("Tools")]
    public class RestructureTests
    {
        [Fact]
        public void RestructureConfigRenamesTheOldConfigBesideTheProgram()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "config.xml"), "<Globalvars />");
            // The new domain's ApplicationBase is the temp folder, so the program sees that folder
            // as its own location.
            AppDomain domain = AppDomain.CreateDomain("setup", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                domain.ExecuteAssembly(typeof(SetupServiceHelper.Program).Assembly.Location, new[] { "restructure", "config" });
            }
            finally
            {
                // The domain is unloaded even if Main throws, which keeps it from outliving the
                // test.
                AppDomain.Unload(domain);
            }
            Assert.False(File.Exists(Path.Combine(dir, "config.xml")));
            // The renamed file must keep the old content unchanged.
            Assert.Equal("<Globalvars />", File.ReadAllText(Path.Combine(dir, "BlueServiceConfig.xml")));
            Directory.Delete(dir, true);
        }
    }
}
