/*
 * Dialog for a new Modbus ID. It opens on the Config form's current ID, and Send (also triggered
 * by Enter through AcceptButton) posts the chosen value through a NewPipe built on the shared pipe
 * and the configured timeout. Only a successful ChangeID updates num_ModbusID and closes the
 * dialog. A refusal or an exception shows one message, logs a warning and leaves the dialog open
 * for another try.
 */
using System;
using System.IO.Pipes;
using System.Windows.Forms;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using VeldaDor;

namespace ModbusServiceConfig
{
    /// <summary>
    /// Sends a new Modbus ID for a BlueInOne via Modbus or a BlueVCount to the service
    /// (NewPipe.ChangeID) and shows it in the calling Config form. The service's NEWID takes the
    /// IDs 1..243 and answers no other.
    /// </summary>
    public class NewID : Form
    {
        /// <summary>
        /// Resolved once from the logger's service provider when NewID is first used, and shared by
        /// all instances.
        /// </summary>
        private static ILog<NewID> Log { get; } = LogProvider.GetLogger().GetService<ILog<NewID>>();
        private readonly Globalvars localvars;
        private readonly string gstSensorname;
        private readonly Config config;
        private NamedPipeClientStream pipe;
        private NumericUpDown numNewId;
        private Button buttonSend;

        public NewID(ref Globalvars gv, string sensorname, ref NamedPipeClientStream usedPipe, Config configform)
        {
            localvars = gv;
            gstSensorname = sensorname;
            pipe = usedPipe;
            config = configform;
            InitializeComponent();
            // Starts from the form's current ID, capped at the dialog's Maximum. For example, 247
            // becomes 243.
            numNewId.Value = Math.Min(config.num_ModbusID.Value, numNewId.Maximum);
        }

        private void ButtonSendClick(object sender, EventArgs e)
        {
            var id = Convert.ToInt32(numNewId.Value);
            try
            {
                using (var np = new NewPipe(ref pipe, localvars.TIMEOUT))
                {
                    // A false answer returns before num_ModbusID is touched, so the Config form
                    // keeps its old value and the dialog stays open.
                    if (!np.ChangeID(gstSensorname, id))
                    {
                        MessageBox.Show("Error changing Modbus ID");
                        Log.Warning("Error changing Modbus ID of " + gstSensorname);
                        return;
                    }
                }
                // Reached only after ChangeID reported success, so the Config form never shows an
                // ID the service refused.
                config.num_ModbusID.Value = id;
                Log.Information("Modbus ID of " + gstSensorname + " changed to " + id);
                Close();
            }
            catch (Exception ex)
            {
                // A pipe exception gets the same message as a refused change; only the log records
                // the exception itself.
                MessageBox.Show("Error changing Modbus ID");
                Log.Warning("Error changing Modbus ID", ex);
            }
        }

        private void InitializeComponent()
        {
            var label = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 15), Text = "New Modbus ID for " + gstSensorname + ":" };
            numNewId = new NumericUpDown { Location = new System.Drawing.Point(15, 40), Size = new System.Drawing.Size(80, 20), Minimum = 1, Maximum = 243, Value = 1 };
            buttonSend = new Button { Location = new System.Drawing.Point(110, 38), Size = new System.Drawing.Size(75, 23), Text = "&Send" };
            buttonSend.Click += ButtonSendClick;
            Controls.Add(label);
            Controls.Add(numNewId);
            Controls.Add(buttonSend);
            AcceptButton = buttonSend;
            ClientSize = new System.Drawing.Size(260, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NewID";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Change Modbus ID";
        }
    }
}
