/*
 * Lets the user list, add, edit and delete serial interface settings held in the Globalvars
 * arrays, and sends each change over a named pipe. On load, Initialize fills the list view from
 * gComInterface and binds the type and baud rate combos to static dictionaries. The port combo
 * offers only COM ports the list does not already show. Selecting a list row calls EditInterface,
 * which turns on edit mode and loads that entry into the controls; New turns edit mode off again.
 * Save and Delete write through NewPipe with the shared static UsedPipe, then show the wait form
 * and rebuild the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Pipes;
using System.IO.Ports;
using Microsoft.Extensions.DependencyInjection;
using EvteRexLogger;


using VeldaDor;
using ModbusServiceConfig.Properties;

namespace ModbusServiceConfig
{
    public class InterfacesForm : Form
    {
        /// <summary>
        /// The form's own parity numbering, read by GetParity, written by SetParity and stored in
        /// Config.iParity: 0 none, 1 even, 2 odd.
        /// </summary>
        private const int ParityNone = 0;
        private const int ParityEven = 1;
        private const int ParityOdd = 2;

        /// <summary>
        /// Fetched once per type from the logger's service provider and shared by every instance of
        /// the form.
        /// </summary>
        private static readonly ILog<InterfacesForm> Log = LogProvider.GetLogger().GetService<ILog<InterfacesForm>>();
        /// <summary>
        /// Static, so one value read from the application settings serves all instances; it is
        /// passed to the wait form after each Save and Delete.
        /// </summary>
        public static int Timeout { get; set; } = Settings.Default.Timeout;
        /// <summary>
        /// Maps the number after "COM" to the full port name, so ports sort numerically: COM2 (key
        /// 2) comes before COM10 (key 10), where a string sort would put COM10 first.
        /// </summary>
        private readonly SortedDictionary<int, string> serialPortDictionary = new SortedDictionary<int, string>();

        private WaitForm waitForm = new WaitForm();

        private WSMBS.WSMBSControl wsmbsControl2 = new WSMBS.WSMBSControl();

        /// <summary>
        /// Shared by all instances and passed by reference to each NewPipe, so a NewPipe may read
        /// or replace it.
        /// </summary>
        public static NamedPipeClientStream UsedPipe;

        /// <summary>
        /// Key and value are the same rate; the combo shows Key and returns Value. Because the
        /// dictionary is sorted, index 0 is 1200.
        /// </summary>
        private static readonly SortedDictionary<int, int> baudrateDictionary = new SortedDictionary<int, int> {
            { 1200, 1200 },
            { 2400, 2400 },
            { 4800, 4800 },
            { 9600, 9600 },
            { 19200, 19200 },
            { 38400, 38400 },
            { 57600, 57600 },
            { 115200, 115200 }
        };

        /// <summary>
        /// Display text maps to InterfaceType, and the combo lists entries in sorted text order.
        /// ButtonSaveClick checks the combo's Text against these same literals, so renaming an
        /// entry here also means changing those checks.
        /// </summary>
        private static readonly SortedDictionary<string, InterfaceType> interfaceTypeDictionary = new SortedDictionary<string, InterfaceType> {
            { "Modbus (RS485)" , VeldaDor.InterfaceType.Modbus },
            { "EvteRex (RS232)", VeldaDor.InterfaceType.EvteRex },
            { "Kryo", VeldaDor.InterfaceType.Kryo },
            { "Stirrer", VeldaDor.InterfaceType.Stirrer },
            { "BACCom", VeldaDor.InterfaceType.BACCom },
            { "Hamilton Bluetooth", VeldaDor.InterfaceType.HamBluetooth },
            { "Reglo", VeldaDor.InterfaceType.Reglo },
            { "Scale", VeldaDor.InterfaceType.Scale }};

        /// <summary>
        /// gbEdit picks the Save path: when true, the slot matching the port is overwritten; when
        /// false, a new slot is taken and the port must not already be configured.
        /// </summary>
        private Globalvars localvars;
        private string gstInterface;
        private bool gbEdit;

        /// <summary>
        /// Only stores the arguments and builds the controls; the data is loaded later in the Load
        /// handler.
        /// </summary>
        public InterfacesForm(ref Globalvars gv, string stInterface = "", bool bEdit = false)
        {
            this.localvars = gv;
            this.gbEdit = bEdit;
            this.gstInterface = stInterface;
            this.InitializeComponent();
        }

        private void RefreshListView()
        {
            this.InitializeListViewInterfaces();
        }

        /// <summary>
        /// Adds one row per gComInterface slot whose port name is not empty, so empty slots count
        /// as free and never appear. Row text is the port name, which EditInterface,
        /// ButtonDeleteClick and the port filter all look up by.
        /// </summary>
        private void InitializeListViewInterfaces()
        {
            this.listViewInterfaces.Items.Clear();

            for (int iPort = 0; iPort < this.localvars.NO_OF_INTERFACES; iPort++)
            {
                if (this.localvars.gComInterface[iPort].Config.stComPortName != string.Empty)
                {
                    ListViewItem lvItem = new ListViewItem(this.localvars.gComInterface[iPort].Config.stComPortName);

                    lvItem.SubItems.Add(this.localvars.gComInterface[iPort].Config.iIntType.ToString());
                    lvItem.SubItems.Add(this.localvars.gComInterface[iPort].Config.iBaudrate.ToString());
                    lvItem.SubItems.Add(((Parity)this.localvars.gComInterface[iPort].Config.iParity).ToString());
                    lvItem.SubItems.Add(this.localvars.gComInterface[iPort].Config.iStoppbits.ToString());

                    this.listViewInterfaces.Items.Add(lvItem);
                }
            }
        }

        /// <summary>
        /// Loads the stored entry for stInterface into the controls and turns on edit mode. Nothing
        /// happens if the search returns a negative index.
        /// </summary>
        private void EditInterface(string stInterface)
        {
            try
            {
                this.gbEdit = true;
                int iInterface = InterfaceProperty.SearchInterface(this.localvars.gComInterface, this.localvars.NO_OF_INTERFACES, stInterface);

                if (iInterface >= 0)
                {
                    this.comboBoxInterfaceType.SelectedValue = this.localvars.gComInterface[iInterface].Config.iIntType;
                    this.comboBoxBaudrate.SelectedValue = this.localvars.gComInterface[iInterface].Config.iBaudrate;
                    this.SetParity(this.localvars.gComInterface[iInterface].Config.iParity);
                    this.SetStopBits(this.localvars.gComInterface[iInterface].Config.iStoppbits);

                    string stPort = this.localvars.gComInterface[iInterface].Config.stComPortName.Trim();
                    // Turns the stored name into its dictionary key; for example "COM3" gives 3.
                    int iKeyPort = int.Parse(stPort.Replace("COM", string.Empty));

                    // Rebuilding the port list leaves out every port already in the list view,
                    // including this one, and selects index 0. That is why the port is added back
                    // below and selected last.
                    this.InitializeComboBoxInterface();

                    try
                    {
                        // Add throws ArgumentException when the key already exists, for example if
                        // the port is missing from the list view. That case is logged and the
                        // dictionary is left as it is.
                        this.serialPortDictionary.Add(iKeyPort, stPort);
                    }
                    catch (ArgumentException e)
                    {
                        Log.Information("ArgumentException", e);
                    }
                    this.BindSerialPortDictionary();
                    // Re-enables the inputs in case the rebuild above disabled them because no
                    // unconfigured port was left.
                    this.EnableInputControls();
                    this.comboBoxInterface.SelectedValue = iKeyPort;
                }
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        /// <summary>
        /// The order matters. The list view is filled first because the port filter reads it. The
        /// type and baud combos must be bound before SetDefaultSettings sets their SelectedValue.
        /// Defaults are always those of Modbus: 38400 baud, no parity, two stop bits.
        /// </summary>
        private void Initialize()
        {
            this.InitializeListViewInterfaces();
            this.InitializeComboBoxInterfaceType();
            this.InitializeComboBoxBaudrate();
            this.InitializeRadioButtonsParity();
            this.InitializeRadioButtonsStopBits();
            this.InitializeComboBoxInterface();
            this.SetDefaultSettings(VeldaDor.InterfaceType.Modbus);
        }

        private void InitializeRadioButtonsParity()
        {
            this.SetParity(ParityNone);
        }

        private void InitializeRadioButtonsStopBits()
        {
            this.SetStopBits((int)System.IO.Ports.StopBits.One);
        }

        /// <summary>
        /// Rebuilds the port choices from the ports the system reports, skipping any name that
        /// matches a row's text exactly. The count check skips the lookup when the list is empty.
        /// If no port is left, every input is disabled.
        /// </summary>
        private void InitializeComboBoxInterface()
        {
            this.serialPortDictionary.Clear();
            string[] stSerialPorts = SerialPort.GetPortNames();
            foreach (string stSerialPort in stSerialPorts)
            {
                if (this.listViewInterfaces.Items.Count == 0 || this.listViewInterfaces.FindItemWithText(stSerialPort, false, 0, false) == null)
                {
                    this.serialPortDictionary.Add(int.Parse(stSerialPort.Replace("COM", string.Empty)), stSerialPort.Trim());
                }
            }

            if (this.serialPortDictionary.Count > 0)
            {
                this.BindSerialPortDictionary();
                this.comboBoxInterface.SelectedIndex = 0;
                this.EnableInputControls();
            }
            else
            {
                this.DisableInputControls();
            }
        }

        private void DisableInputControls()
        {
            this.comboBoxInterface.Enabled = false;
            this.comboBoxInterfaceType.Enabled = false;
            this.comboBoxBaudrate.Enabled = false;
            this.radioButtonParityNone.Enabled = false;
            this.radioButtonParityEven.Enabled = false;
            this.radioButtonParityOdd.Enabled = false;
            this.radioButtonStopbits1.Enabled = false;
            this.radioButtonStopbits2.Enabled = false;
        }

        private void EnableInputControls()
        {
            this.comboBoxInterface.Enabled = true;
            this.comboBoxInterfaceType.Enabled = true;
            this.comboBoxBaudrate.Enabled = true;
            this.radioButtonParityNone.Enabled = true;
            this.radioButtonParityEven.Enabled = true;
            this.radioButtonParityOdd.Enabled = true;
            this.radioButtonStopbits1.Enabled = true;
            this.radioButtonStopbits2.Enabled = true;
        }

        /// <summary>
        /// The combo shows the port name (Value) and returns the numeric key (Key). Because a new
        /// BindingSource is made on each call, the combo picks up changes to the dictionary.
        /// </summary>
        private void BindSerialPortDictionary()
        {
            this.comboBoxInterface.DataSource = new BindingSource(this.serialPortDictionary, null);
            this.comboBoxInterface.DisplayMember = "Value";
            this.comboBoxInterface.ValueMember = "Key";
        }

        private void InitializeComboBoxInterfaceType()
        {
            this.comboBoxInterfaceType.DataSource = new BindingSource(interfaceTypeDictionary, null);
            this.comboBoxInterfaceType.DisplayMember = "Key";
            this.comboBoxInterfaceType.ValueMember = "Value";
            this.comboBoxInterfaceType.SelectedValue = VeldaDor.InterfaceType.Modbus;     /* default Modbus(RS485)*/
            this.comboBoxInterfaceType.Enabled = true;
        }

        private void InitializeComboBoxBaudrate()
        {
            this.comboBoxBaudrate.DataSource = new BindingSource(baudrateDictionary, null);
            this.comboBoxBaudrate.DisplayMember = "Key";
            this.comboBoxBaudrate.ValueMember = "Value";
            this.comboBoxBaudrate.SelectedIndex = 0;        /* default: 1200 */
            this.comboBoxBaudrate.Enabled = true;
        }

        /// <summary>
        /// Throws InvalidOperationException when no parity button is checked, which happens after
        /// SetParity got a value other than 0, 1 or 2.
        /// </summary>
        private int GetParity()
        {
            if (this.radioButtonParityNone.Checked)
            {
                return ParityNone;
            }
            else if (this.radioButtonParityEven.Checked)
            {
                return ParityEven;
            }
            else if (this.radioButtonParityOdd.Checked)
            {
                return ParityOdd;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Any value outside the three constants unchecks all buttons instead of picking one, so a
        /// later Save fails in GetParity.
        /// </summary>
        private void SetParity(int parity)
        {
            switch (parity)
            {
                case ParityNone:
                    this.radioButtonParityNone.Checked = true;
                    break;
                case ParityEven:
                    this.radioButtonParityEven.Checked = true;
                    break;
                case ParityOdd:
                    this.radioButtonParityOdd.Checked = true;
                    break;
                default:
                    this.UncheckParity();
                    break;
            }
        }

        private void UncheckParity()
        {
            this.radioButtonParityNone.Checked = false;
            this.radioButtonParityEven.Checked = false;
            this.radioButtonParityOdd.Checked = false;
        }

        /// <summary>
        /// Returns the System.IO.Ports StopBits numbers, 1 for One and 2 for Two, and throws when
        /// neither button is checked.
        /// </summary>
        private int GetStopBits()
        {
            if (this.radioButtonStopbits1.Checked)
            {
                return (int)System.IO.Ports.StopBits.One;
            }
            else if (this.radioButtonStopbits2.Checked)
            {
                return (int)System.IO.Ports.StopBits.Two;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// As with parity, an unknown value clears both buttons, and GetStopBits then throws on
        /// Save.
        /// </summary>
        private void SetStopBits(int stopBits)
        {
            switch (stopBits)
            {
                case (int)System.IO.Ports.StopBits.One:
                    this.radioButtonStopbits1.Checked = true;
                    break;
                case (int)System.IO.Ports.StopBits.Two:
                    this.radioButtonStopbits2.Checked = true;
                    break;
                default:
                    this.UncheckStopBits();
                    break;
            }
        }

        private void UncheckStopBits()
        {
            this.radioButtonStopbits1.Checked = false;
            this.radioButtonStopbits2.Checked = false;
        }

        private void DisableListViewButtons()
        {
            this.buttonDelete.Enabled = false;
            this.buttonNew.Enabled = false;
        }

        private void EnableListViewButtons()
        {
            this.buttonDelete.Enabled = true;
            this.buttonNew.Enabled = true;
        }

        /// <summary>
        /// Sets baud rate, parity and stop bits for the chosen type. Kryo, Hamilton Bluetooth and
        /// Scale have no case, so the current values stay. Any exception is logged and rethrown.
        /// </summary>
        private void SetDefaultSettings(InterfaceType interfaceType)
        {
            try
            {
                switch (interfaceType)
                {
                    case VeldaDor.InterfaceType.Modbus:
                        // The rate must be a key in baudrateDictionary for SelectedValue to find a
                        // matching entry.
                        this.comboBoxBaudrate.SelectedValue = 38400;
                        this.SetParity(ParityNone);
                        this.SetStopBits((int)System.IO.Ports.StopBits.Two);
                        break;
                    case VeldaDor.InterfaceType.BACCom:
                        this.comboBoxBaudrate.SelectedValue = 19200;
                        this.SetParity(ParityNone);
                        this.SetStopBits((int)System.IO.Ports.StopBits.One);
                        break;
                    case VeldaDor.InterfaceType.Reglo:
                        this.comboBoxBaudrate.SelectedValue = 9600;
                        this.SetParity(ParityNone);
                        this.SetStopBits((int)System.IO.Ports.StopBits.One);
                        break;
                    case VeldaDor.InterfaceType.EvteRex:
                        this.comboBoxBaudrate.SelectedValue = 19200;
                        this.SetParity(ParityNone);
                        this.SetStopBits((int)System.IO.Ports.StopBits.One);
                        break;
                    case VeldaDor.InterfaceType.Stirrer:
                        this.comboBoxBaudrate.SelectedValue = 9600;
                        this.SetParity(ParityNone);
                        this.SetStopBits((int)System.IO.Ports.StopBits.One);
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        private void InterfacesFormLoad(object sender, EventArgs e)
        {
            this.Initialize();
        }

        /// <summary>
        /// Checks the input, writes the control values into a gComInterface slot, and sends it
        /// through the pipe. Afterwards it always shows the wait form and re-runs Initialize, even
        /// after a validation message, so the inputs go back to Modbus defaults.
        /// </summary>
        private void ButtonSaveClick(object sender, EventArgs e)
        {
            try
            {
                bool bError = false;
                int index = -1;
                // New entry: the type must be one of the known texts, and a BACCom needs a free
                // BACCom slot. When editing, the BACCom must already exist for the selected port
                // text.
                if (!this.gbEdit)
                {
                    /* parameter checking */

                    if (this.comboBoxInterfaceType.Text != "Modbus (RS485)" &&
                        this.comboBoxInterfaceType.Text != "EvteRex (RS232)" &&
                        this.comboBoxInterfaceType.Text != "BACCom" &&
                        this.comboBoxInterfaceType.Text != "Stirrer" &&
                        this.comboBoxInterfaceType.Text != "Kryo" &&
                        this.comboBoxInterfaceType.Text != "Hamilton Bluetooth" &&
                        this.comboBoxInterfaceType.Text != "Reglo" &&
                        this.comboBoxInterfaceType.Text != "Scale")
                    {
                        bError = true;
                        MessageBox.Show("Select Interface Type");
                        Log.Information("Select Interface Type");
                    }

                    if (this.comboBoxInterfaceType.Text == "BACCom")
                    {
                        index = BACCom.GetFreeBACCom(this.localvars.gBACCom, this.localvars.NO_OF_BACCOM);
                        if (index == -1)
                        {
                            bError = true;
                            MessageBox.Show("All BACCom in use");
                            Log.Information("All BACCom in use");
                        }
                    }
                }
                else
                {
                    if (this.comboBoxInterfaceType.Text == "BACCom")
                    {
                        index = BACCom.FindBACCom(this.localvars.gBACCom, this.localvars.NO_OF_BACCOM, this.comboBoxInterface.Text);
                        if (index == -1)
                        {
                            bError = true;
                            MessageBox.Show("All BACCom in use");
                            Log.Information("All BACCom in use");
                        }
                    }
                }

                if (!bError)
                {
                    string stInterface = this.comboBoxInterface.Text;

                    // Cuts the text at the first ';', so "COM5;x" becomes "COM5", before the port
                    // name is looked up and stored.
                    if (stInterface.Contains(';'))
                    {
                        int i = stInterface.IndexOf(';');
                        stInterface = stInterface.Remove(i);
                    }

                    int iInterface = InterfaceProperty.SearchInterface(this.localvars.gComInterface, this.localvars.NO_OF_INTERFACES, stInterface);
                    // A new entry needs a port that is not configured yet. When editing, the
                    // matching slot is reused, or a free slot is taken if the port is not found.
                    // If neither exists, no more ports are left.
                    if (iInterface == -1 || this.gbEdit == true)
                    {
                        if (iInterface == -1)
                        {
                            iInterface = InterfaceProperty.GetFreeInterface(this.localvars.gComInterface, this.localvars.NO_OF_INTERFACES);
                        }

                        if (iInterface != -1)
                        {
                            // Replaces the slot with a new object, so any other state the old
                            // object held is dropped, not merged.
                            this.localvars.gComInterface[iInterface] = new CommInterface();
                            this.localvars.gComInterface[iInterface].Config.stComPortName = stInterface;
                            this.localvars.gComInterface[iInterface].Config.Enabled = true;
                            this.localvars.gComInterface[iInterface].Config.iIntType = (InterfaceType)this.comboBoxInterfaceType.SelectedValue;
                            this.localvars.gComInterface[iInterface].Config.iBaudrate = (int)this.comboBoxBaudrate.SelectedValue;
                            this.localvars.gComInterface[iInterface].Config.iParity = this.GetParity();
                            // GetParity and GetStopBits throw if a group has nothing checked. The
                            // outer catch then logs and rethrows, and the slot is left half
                            // filled.
                            this.localvars.gComInterface[iInterface].Config.iStoppbits = this.GetStopBits();

                            // The using block disposes the pipe even if a write throws.
                            using (NewPipe pipe = new NewPipe(ref UsedPipe, this.localvars.TIMEOUT))
                            {
                                try
                                {
                                    // index is valid here, because a BACCom with index -1 would
                                    // have set bError. The BACCom record is written before the
                                    // interface itself.
                                    if (this.comboBoxInterfaceType.Text == "BACCom")
                                    {
                                        this.localvars.gBACCom[index].stComPort = stInterface;
                                        pipe.WriteBACCom(index, ref this.localvars);
                                    }

                                    pipe.WriteInterface(iInterface, ref this.localvars);
                                    pipe.ResetInterface(this.localvars.gComInterface[iInterface].Config.stComPortName);
                                }
                                catch (Exception ex)
                                {
                                    // Pipe errors are shown and logged but not rethrown, so the
                                    // local slot keeps the new values even when the service did
                                    // not receive them.
                                    MessageBox.Show("Communication Error");
                                    Log.Warning("Communication Error", ex);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("No more ports available");
                            Log.Warning("No more ports available");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Port already in use");
                        Log.Warning("Port already in use");
                    }
                }

                this.waitForm.ShowDialog(InterfacesForm.Timeout);
                this.Initialize();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the selected entry through the pipe, unless CheckInterfaceUsed reports that it
        /// is still in use. The list is rebuilt from gComInterface on success and again after the
        /// wait form.
        /// </summary>
        private void ButtonDeleteClick(object sender, EventArgs e)
        {
            try
            {
                if (this.listViewInterfaces.SelectedItems.Count > 0)
                {
                    string stInterface = this.listViewInterfaces.SelectedItems[0].Text;

                    if (Globalvars.CheckInterfaceUsed(this.localvars, stInterface))
                    {
                        MessageBox.Show("Interface still in use");
                        Log.Information("Interface still in use");
                    }
                    else
                    {
                        // Disposed by hand after the try block; the bare catch means any
                        // exception, not only pipe failures, ends up as "Communication Error".
                        NewPipe pipe = new NewPipe(ref UsedPipe, this.localvars.TIMEOUT);
                        int iInterface = InterfaceProperty.SearchInterface(this.localvars.gComInterface, this.localvars.NO_OF_INTERFACES, stInterface);

                        try
                        {
                            if (pipe.DeleteInterface(this.localvars.gComInterface[iInterface].Config.stComPortName) == true)
                            {
                                this.InitializeListViewInterfaces();
                            }
                            else
                            {
                                MessageBox.Show("Communication Error");
                                Log.Warning("Communication Error");
                            }
                        }
                        catch
                        {
                            MessageBox.Show("Communication Error");
                            Log.Warning("Communication Error");
                        }

                        pipe.Dispose();
                    }
                }

                this.waitForm.ShowDialog(InterfacesForm.Timeout);
                this.RefreshListView();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Leaves edit mode so the next Save adds an entry, resets every input, and moves focus
        /// past the New button.
        /// </summary>
        private void ButtonNewClick(object sender, EventArgs e)
        {
            this.gbEdit = false;
            this.Initialize();
            this.SelectNextControl((Control)sender, true, true, true, true);
        }

        /// <summary>
        /// Runs whenever the selection changes, so a single click on a row switches the form into
        /// edit mode for that port.
        /// </summary>
        private void ListViewInterfacesSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listViewInterfaces.SelectedItems.Count > 0)
            {
                this.EditInterface(this.listViewInterfaces.SelectedItems[0].Text);
            }
        }

        /// <summary>
        /// Only user-committed changes apply the type defaults; setting SelectedValue in code does
        /// not raise this event. Focus then moves to the next tab stop.
        /// </summary>
        private void ComboBoxInterfaceTypeSelectionChangeCommitted(object sender, EventArgs e)
        {
            this.SetDefaultSettings((InterfaceType)this.comboBoxInterfaceType.SelectedValue);
            this.SelectNextControl((Control)sender, true, true, true, true);
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so the form sees these keys before the focused
        /// control. Ctrl+N and Ctrl+S run New and Save; Esc closes, F5 refreshes, and Delete
        /// deletes.
        /// </summary>
        private void InterfacesFormKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Control)
                {
                    Keys key = e.KeyCode;
                    switch (key)
                    {
                        case Keys.N:
                            this.buttonNew.PerformClick();
                            break;
                        case Keys.S:
                            this.buttonSave.PerformClick();
                            break;
                    }
                }
                else
                {
                    Keys key = e.KeyCode;

                    switch (key)
                    {
                        case Keys.Escape:
                            this.Close();
                            break;
                        case Keys.F5:
                            this.buttonRefresh.PerformClick();
                            break;
                        case Keys.Delete:
                            this.buttonDelete.PerformClick();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        private void ButtonRefreshClick(object sender, EventArgs e)
        {
            this.RefreshListView();
        }

        /// <summary>
        /// Moves focus to the next tab stop, wrapping around, once a rate is committed.
        /// </summary>
        private void ComboBoxBaudrateSelectionChangeCommitted(object sender, EventArgs e)
        {
            this.SelectNextControl((Control)sender, true, true, true, true);
        }

        private void ComboBoxInterfaceSelectionChangeCommitted(object sender, EventArgs e)
        {
            this.SelectNextControl((Control)sender, true, true, true, true);
        }

        /// <summary>
        /// Disposes the designer's components container, which holds serialPort, before the base
        /// form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the events. AcceptButton makes Enter trigger Save, and the
        /// ListView allows only one selected row, so SelectedItems[0] is the only row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterfacesForm));
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxBaudrate = new System.Windows.Forms.ComboBox();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.comboBoxInterface = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxInterfaceType = new System.Windows.Forms.ComboBox();
            this.listViewInterfaces = new System.Windows.Forms.ListView();
            this.Port = new System.Windows.Forms.ColumnHeader();
            this.InterfaceType = new System.Windows.Forms.ColumnHeader();
            this.Baudrate = new System.Windows.Forms.ColumnHeader();
            this.Parity = new System.Windows.Forms.ColumnHeader();
            this.StopBits = new System.Windows.Forms.ColumnHeader();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.radioButtonStopbits1 = new System.Windows.Forms.RadioButton();
            this.radioButtonStopbits2 = new System.Windows.Forms.RadioButton();
            this.radioButtonParityNone = new System.Windows.Forms.RadioButton();
            this.radioButtonParityEven = new System.Windows.Forms.RadioButton();
            this.radioButtonParityOdd = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 204);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Interface:";
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(251, 342);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(79, 23);
            this.buttonSave.TabIndex = 7;
            this.buttonSave.Text = "&Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.ButtonSaveClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 259);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Baudrate:";
            // 
            // comboBoxBaudrate
            // 
            this.comboBoxBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBaudrate.FormattingEnabled = true;
            this.comboBoxBaudrate.Location = new System.Drawing.Point(93, 255);
            this.comboBoxBaudrate.Name = "comboBoxBaudrate";
            this.comboBoxBaudrate.Size = new System.Drawing.Size(182, 21);
            this.comboBoxBaudrate.TabIndex = 4;
            this.comboBoxBaudrate.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxBaudrateSelectionChangeCommitted);
            // 
            // comboBoxInterface
            // 
            this.comboBoxInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInterface.FormattingEnabled = true;
            this.comboBoxInterface.Location = new System.Drawing.Point(93, 201);
            this.comboBoxInterface.Name = "comboBoxInterface";
            this.comboBoxInterface.Size = new System.Drawing.Size(182, 21);
            this.comboBoxInterface.TabIndex = 2;
            this.comboBoxInterface.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxInterfaceSelectionChangeCommitted);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 231);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Interface Type:";
            // 
            // comboBoxInterfaceType
            // 
            this.comboBoxInterfaceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInterfaceType.FormattingEnabled = true;
            this.comboBoxInterfaceType.Location = new System.Drawing.Point(93, 228);
            this.comboBoxInterfaceType.Name = "comboBoxInterfaceType";
            this.comboBoxInterfaceType.Size = new System.Drawing.Size(182, 21);
            this.comboBoxInterfaceType.TabIndex = 3;
            this.comboBoxInterfaceType.SelectionChangeCommitted += new System.EventHandler(this.ComboBoxInterfaceTypeSelectionChangeCommitted);
            // 
            // listViewInterfaces
            // 
            this.listViewInterfaces.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Port,
            this.InterfaceType,
            this.Baudrate,
            this.Parity,
            this.StopBits});
            this.listViewInterfaces.FullRowSelect = true;
            this.listViewInterfaces.HideSelection = false;
            this.listViewInterfaces.Location = new System.Drawing.Point(12, 12);
            this.listViewInterfaces.MultiSelect = false;
            this.listViewInterfaces.Name = "listViewInterfaces";
            this.listViewInterfaces.ShowGroups = false;
            this.listViewInterfaces.Size = new System.Drawing.Size(318, 134);
            this.listViewInterfaces.TabIndex = 0;
            this.listViewInterfaces.UseCompatibleStateImageBehavior = false;
            this.listViewInterfaces.View = System.Windows.Forms.View.Details;
            this.listViewInterfaces.SelectedIndexChanged += new System.EventHandler(this.ListViewInterfacesSelectedIndexChanged);
            // 
            // Port
            // 
            this.Port.Text = "Port";
            this.Port.Width = 54;
            // 
            // InterfaceType
            // 
            this.InterfaceType.Text = "Type";
            this.InterfaceType.Width = 69;
            // 
            // Baudrate
            // 
            this.Baudrate.Text = "Baudrate";
            // 
            // Parity
            // 
            this.Parity.Text = "Parity";
            // 
            // StopBits
            // 
            this.StopBits.Text = "stop bits";
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(166, 152);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(79, 23);
            this.buttonDelete.TabIndex = 8;
            this.buttonDelete.TabStop = false;
            this.buttonDelete.Text = "&Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.ButtonDeleteClick);
            // 
            // buttonNew
            // 
            this.buttonNew.Location = new System.Drawing.Point(81, 152);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(79, 23);
            this.buttonNew.TabIndex = 1;
            this.buttonNew.Text = "&New";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new System.EventHandler(this.ButtonNewClick);
            // 
            // radioButtonStopbits1
            // 
            this.radioButtonStopbits1.AutoSize = true;
            this.radioButtonStopbits1.Location = new System.Drawing.Point(7, 19);
            this.radioButtonStopbits1.Name = "radioButtonStopbits1";
            this.radioButtonStopbits1.Size = new System.Drawing.Size(31, 17);
            this.radioButtonStopbits1.TabIndex = 0;
            this.radioButtonStopbits1.Text = "&1";
            this.radioButtonStopbits1.UseVisualStyleBackColor = true;
            // 
            // radioButtonStopbits2
            // 
            this.radioButtonStopbits2.AutoSize = true;
            this.radioButtonStopbits2.Location = new System.Drawing.Point(62, 19);
            this.radioButtonStopbits2.Name = "radioButtonStopbits2";
            this.radioButtonStopbits2.Size = new System.Drawing.Size(31, 17);
            this.radioButtonStopbits2.TabIndex = 1;
            this.radioButtonStopbits2.Text = "&2";
            this.radioButtonStopbits2.UseVisualStyleBackColor = true;
            // 
            // radioButtonParityNone
            // 
            this.radioButtonParityNone.AutoSize = true;
            this.radioButtonParityNone.Location = new System.Drawing.Point(7, 19);
            this.radioButtonParityNone.Name = "radioButtonParityNone";
            this.radioButtonParityNone.Size = new System.Drawing.Size(49, 17);
            this.radioButtonParityNone.TabIndex = 0;
            this.radioButtonParityNone.Text = "&none";
            this.radioButtonParityNone.UseVisualStyleBackColor = true;
            // 
            // radioButtonParityEven
            // 
            this.radioButtonParityEven.AutoSize = true;
            this.radioButtonParityEven.Location = new System.Drawing.Point(62, 19);
            this.radioButtonParityEven.Name = "radioButtonParityEven";
            this.radioButtonParityEven.Size = new System.Drawing.Size(49, 17);
            this.radioButtonParityEven.TabIndex = 1;
            this.radioButtonParityEven.Text = "&even";
            this.radioButtonParityEven.UseVisualStyleBackColor = true;
            // 
            // radioButtonParityOdd
            // 
            this.radioButtonParityOdd.AutoSize = true;
            this.radioButtonParityOdd.Location = new System.Drawing.Point(117, 19);
            this.radioButtonParityOdd.Name = "radioButtonParityOdd";
            this.radioButtonParityOdd.Size = new System.Drawing.Size(43, 17);
            this.radioButtonParityOdd.TabIndex = 2;
            this.radioButtonParityOdd.Text = "&odd";
            this.radioButtonParityOdd.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonParityNone);
            this.groupBox1.Controls.Add(this.radioButtonParityOdd);
            this.groupBox1.Controls.Add(this.radioButtonParityEven);
            this.groupBox1.Location = new System.Drawing.Point(12, 286);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(173, 50);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parity";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButtonStopbits2);
            this.groupBox2.Controls.Add(this.radioButtonStopbits1);
            this.groupBox2.Location = new System.Drawing.Point(191, 286);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(139, 50);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Stop bits";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(251, 152);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(79, 23);
            this.buttonRefresh.TabIndex = 9;
            this.buttonRefresh.TabStop = false;
            this.buttonRefresh.Text = "&Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.ButtonRefreshClick);
            // 
            // InterfacesForm
            // 
            this.AcceptButton = this.buttonSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 378);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.listViewInterfaces);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comboBoxInterfaceType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxBaudrate);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxInterface);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InterfacesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Interface Configuration";
            this.Load += new System.EventHandler(this.InterfacesFormLoad);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.InterfacesFormKeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Designer fields; the ColumnHeader names Port, Baudrate, Parity, InterfaceType and
        /// StopBits hide the types of the same names inside this class.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxBaudrate;
        private System.IO.Ports.SerialPort serialPort;
        private System.Windows.Forms.ComboBox comboBoxInterface;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxInterfaceType;
        private System.Windows.Forms.ListView listViewInterfaces;
        private System.Windows.Forms.ColumnHeader Port;
        private System.Windows.Forms.ColumnHeader Baudrate;
        private System.Windows.Forms.ColumnHeader Parity;
        private System.Windows.Forms.ColumnHeader InterfaceType;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.RadioButton radioButtonStopbits1;
        private System.Windows.Forms.RadioButton radioButtonStopbits2;
        private System.Windows.Forms.RadioButton radioButtonParityNone;
        private System.Windows.Forms.RadioButton radioButtonParityEven;
        private System.Windows.Forms.RadioButton radioButtonParityOdd;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ColumnHeader StopBits;
        private System.Windows.Forms.Button buttonRefresh;
    }
}
