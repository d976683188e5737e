/*
 * Modal dialog that lists the sensors found on one BACCom interface and lets the user pick one by
 * ID. On load it finds the interface in the shared configuration and shows a scanning warning if
 * that interface is still scanning all addresses. It then fills the list with either counter or
 * non-counter sensors. Clicking a row records its ID and enables Save, and Save writes that ID
 * into the calling Config form's ID text box and closes. Escape closes without saving.
 */
using System;
using System.Windows.Forms;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusServiceConfig
{
public class SelSensor : Form {

    private static ILog<SelSensor> Log { get; } = LogProvider.GetLogger().GetService<ILog<SelSensor>>()!;

    private readonly bool gbCounter;
    private readonly Config config;
    private readonly string gstInterface;

    private System.ComponentModel.IContainer? components = null;
    private Button buttonSave;
    private ListView listView1;
    private ColumnHeader colID;
    private Label label1;
    private Label lblScan;
    private ColumnHeader colGas;

    /// <summary>
    /// ID of the clicked sensor, or -1 while nothing is selected; Save is only enabled while this
    /// holds a real ID.
    /// </summary>
    private int giSelsensor = -1;
    public SelSensor(string stInterface, Config configform, bool bCounter)
    {
        InitializeComponent();
        config = configform;
        gstInterface = stInterface;
        gbCounter = bCounter;
    }

    private void SelSensor_Load(object sender, EventArgs e)
    {
        try
        {
            // Returns -1 when no BACCom matches the interface name, in which case the list stays
            // empty.
            int index = BACCom.FindBACCom(config.localvars.gBACCom, config.localvars.NO_OF_BACCOM, gstInterface);
            if (index != -1)
            {
                if (config.localvars.gBACCom[index].bScanall)
                {
                    lblScan.Visible = true;
                }

                // Walks a fixed 16 ports, so Ports must hold at least that many; a port whose iID
                // is 0 or less holds no sensor and is skipped.
                for (int i = 0; i < 16; i++)
                {
                    if (config.localvars.gBACCom[index].Ports[i].iID > 0)
                    {
                        // A sensor type containing "Cnt" counts as a counter, so gbCounter selects
                        // exactly one of the two groups: a type "Cnt1" is listed only when
                        // counters are requested.
                        if (gbCounter)
                        {
                            if (config.localvars.gBACCom[index].Ports[i].stSensor.Contains("Cnt"))
                            {
                                ListViewItem item1 = new()
                                {
                                    Text = config.localvars.gBACCom[index].Ports[i].iID.ToString()
                                };
                                item1.SubItems.Add(config.localvars.gBACCom[index].Ports[i].stSensor);
                                listView1.Items.Add(item1);
                            }
                        }
                        else
                        {
                            if (!config.localvars.gBACCom[index].Ports[i].stSensor.Contains("Cnt"))
                            {
                                ListViewItem item1 = new()
                                {
                                    Text = config.localvars.gBACCom[index].Ports[i].iID.ToString()
                                };
                                item1.SubItems.Add(config.localvars.gBACCom[index].Ports[i].stSensor);
                                listView1.Items.Add(item1);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warning("Unexpected Exception", ex);
            throw;
        }
    }

    private void ListView1_MouseDown(object sender, MouseEventArgs e)
    {
        try
        {
            if (e.Button == MouseButtons.Left)
            {
                ListViewItem item = null!;
                // The hit test uses x = 0, so any click within a row's height selects that row
                // whatever column was under the cursor. A click below the last row returns null
                // and clears the selection.
                item = listView1.GetItemAt(0, e.Location.Y);
                if (item != null)
                {
                    // Item text is the port iID written with ToString, so it parses back to the
                    // same integer.
                    giSelsensor = Convert.ToInt32(item.Text);
                    buttonSave.Enabled = true;
                }
                else
                {
                    giSelsensor = -1;
                    buttonSave.Enabled = false;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warning("Unexpected Exception", ex);
            throw;
        }
    }
    private void ButtonSaveClick(object sender, EventArgs e)
    {
        config.txtID.Text = giSelsensor.ToString();
        Close();
    }
    private void SelSensorKeyDown(object? sender, KeyEventArgs e)
    {
        // KeyPreview lets the form see keys before the focused control, so Escape and Ctrl+S work
        // while the list has focus.
        if (e.KeyCode == Keys.Escape)
            Close();
        else if (e.Control && (e.KeyCode == Keys.S))
            buttonSave.PerformClick();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelSensor));
        this.buttonSave = new Button();
        this.listView1 = new ListView();
        this.colID = new ColumnHeader();
        this.colGas = new ColumnHeader();
        this.label1 = new Label();
        this.lblScan = new Label();
        this.SuspendLayout();
        // 
        // buttonSave
        // 
        this.buttonSave.Enabled = false;
        this.buttonSave.Location = new System.Drawing.Point(98, 374);
        this.buttonSave.Name = "buttonSave";
        this.buttonSave.Size = new System.Drawing.Size(75, 23);
        this.buttonSave.TabIndex = 0;
        this.buttonSave.Text = "&Save";
        this.buttonSave.UseVisualStyleBackColor = true;
        this.buttonSave.Click += new EventHandler(this.ButtonSaveClick);
        // 
        // listView1
        // 
        this.listView1.Columns.AddRange(new ColumnHeader[] {
            this.colID,
            this.colGas});
        this.listView1.FullRowSelect = true;
        this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        this.listView1.Location = new System.Drawing.Point(9, 25);
        this.listView1.Name = "listView1";
        this.listView1.Size = new System.Drawing.Size(164, 319);
        this.listView1.TabIndex = 2;
        this.listView1.UseCompatibleStateImageBehavior = false;
        this.listView1.View = View.Details;
        this.listView1.MouseDown += new MouseEventHandler(this.ListView1_MouseDown);
        // 
        // colID
        // 
        this.colID.Text = "ID";
        this.colID.Width = 88;
        // 
        // colGas
        // 
        this.colGas.Text = "Type";
        this.colGas.Width = 70;
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 9);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(78, 13);
        this.label1.TabIndex = 3;
        this.label1.Text = "found Sensors:";
        // 
        // lblScan
        // 
        this.lblScan.AutoSize = true;
        this.lblScan.ForeColor = System.Drawing.Color.Red;
        this.lblScan.Location = new System.Drawing.Point(18, 348);
        this.lblScan.Name = "lblScan";
        this.lblScan.Size = new System.Drawing.Size(125, 13);
        this.lblScan.TabIndex = 4;
        this.lblScan.Text = "BACCom is still scanning!";
        this.lblScan.Visible = false;
        // 
        // SelSensor
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(187, 409);
        this.Controls.Add(this.lblScan);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.listView1);
        this.Controls.Add(this.buttonSave);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SelSensor";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Select Sensor";
        this.Load += new EventHandler(this.SelSensor_Load);
        this.KeyDown += new KeyEventHandler(this.SelSensorKeyDown);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
}
