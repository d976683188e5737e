/*
 * Dialog for editing the twelve counters of one counterbox: for each, three polynomial
 * coefficients A, B, C and a fermenter name. It is given the Config form and an index into
 * config.localvars.gCounterbox; the default index -1 means a new box, so rows get default values,
 * no per-counter Reset buttons are made and "reset all" is disabled. Load builds the rows at
 * runtime, Save validates every field, picks a free counterbox if needed and writes the values
 * into the shared array before closing. Reset buttons send commands through a NewPipe on
 * MainForm.UsedPipe.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.IO.Ports;
using System.Drawing;
using System.Security.Principal;
using static System.Windows.Forms.Control;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using EvteRexLogger;

namespace ModbusServiceConfig
{
    using VeldaDor;

    public partial class CtrConfig : System.Windows.Forms.Form
	{
		private static ILog<CtrConfig> Log { get; } = LogProvider.GetLogger().GetService<ILog<CtrConfig>>();
		/// <summary>
		/// Owning form whose localvars hold the counterbox array read on load and written on save.
		/// </summary>
		private readonly Config config;
		/// <summary>
		/// Index of the counterbox being edited; outside 0..11 means none yet, and Save may replace
		/// it with a free slot.
		/// </summary>
		private int giPointer;

		/// <summary>
		/// Controls making up one counter's row.
		/// </summary>
		private struct PolyConfig
		{
			public Label lblText;
			public TextBox txtA;
			public TextBox txtB;
			public TextBox txtC;
			public ComboBox cmbFermenter;
			public Button btnReset;
		}

		/// <summary>
		/// One row per counter; index i is shown and named as counter i+1.
		/// </summary>
		readonly PolyConfig[] PolyElements = new PolyConfig[12];

		public CtrConfig(Config configform, int iPointer = -1)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//			
			config = configform;
            InitializeComponent();
			giPointer = iPointer;
			// Resetting all counters needs an existing box's name, so it is only enabled when an
			// index was given.
			buttonResetAll.Enabled = (giPointer >= 0);
		}

		void CtrConfig_Load(object sender, EventArgs e)
		{
			for (int i = 0; i < 12; i++)
			{
				PolyElements[i] = new PolyConfig();

				PolyElements[i].lblText = new Label();
				PolyElements[i].lblText.AutoSize = true;
				// Rows sit 20 pixels apart starting at y 40, so row 12 ends near y 260, above the
				// buttons at 322.
				PolyElements[i].lblText.Location = new Point(25, ((i + 1) * 20) + 20);
				PolyElements[i].lblText.Name = "lbl" + (i + 1).ToString();
				PolyElements[i].lblText.Size = new Size(20, 13);
				PolyElements[i].lblText.Text = ((i + 1).ToString());
				PolyElements[i].lblText.Parent = this;

				PolyElements[i].txtA = new TextBox { Location = new Point(50, 20 + ((i + 1) * 20)), Name = "A_" + (i + 1).ToString(), Size = new Size(50, 20), TabIndex = 0, Parent = this };
                
				// Stored values are loaded only for an index from 0 to 11; otherwise A, B and C
				// default to 0, 1 and 0.
				if (giPointer >= 0 && giPointer < 12)
				{
					PolyElements[i].txtA.Text = (config.localvars.gCounterbox[giPointer].Counters[i].dfPolyA.ToString());
				}
				else
				{
                    
                    PolyElements[i].txtA.Text = "0";
                }

				PolyElements[i].txtB = new TextBox { Location = new Point(110, 20 + ((i + 1) * 20)), Name = "B_" + (i + 1).ToString(), Size = new Size(50, 20), TabIndex = 0, Parent = this };
				if (giPointer >= 0 && giPointer < 12)
				{
					PolyElements[i].txtB.Text = (config.localvars.gCounterbox[giPointer].Counters[i].dfPolyB.ToString());
				}
				else
				{
					PolyElements[i].txtB.Text = "1";
				}
				PolyElements[i].txtC = new TextBox { Location = new Point(170, 20 + ((i + 1) * 20)), Name = "C_" + (i + 1).ToString(), Size = new Size(50, 20), TabIndex = 0, Parent = this };
				if (giPointer >= 0 && giPointer < 12)
				{
					PolyElements[i].txtC.Text = (config.localvars.gCounterbox[giPointer].Counters[i].dfPolyC.ToString());
				}
				else
				{
					PolyElements[i].txtC.Text = "0";
				}
                PolyElements[i].cmbFermenter = new ComboBox { Location = new Point(250, 20 + ((i + 1) * 20)), Name = "cmbF_" + (i + 1).ToString(), Size = new Size(150, 20), TabIndex = 0, Parent = this };
				PolyElements[i].cmbFermenter.Items.AddRange(new object[] {
				    "Fermenter01",
				    "Fermenter02",
				    "Fermenter03",
				    "Fermenter04",
				    "Fermenter05",
				    "Fermenter06",
				    "Fermenter07",
				    "Fermenter08",
				    "Fermenter09",
				    "Fermenter10",
				    "Fermenter11",
				    "Fermenter12"});
                if (giPointer >= 0 && giPointer < 12)
				{
                    PolyElements[i].cmbFermenter.Text = (config.localvars.gCounterbox[giPointer].Counters[i].stFermenter);
				}
				else
				{
					PolyElements[i].cmbFermenter.Text = "Fermenter01";
				}
				// Each Reset button is named "btnReset_" plus the counter number, which
				// ResetCounter parses back.
				if (giPointer >= 0)
				{
					PolyElements[i].btnReset = new Button { Location = new Point(420, 20 + ((i + 1) * 20)), Name = "btnReset_" + (i + 1).ToString(), Size = new Size(50, 20), TabIndex = 0, Parent = this, Text = "Reset" };
					PolyElements[i].btnReset.Click += new EventHandler(ResetCounter);
				}
			}
		}

        void ButtonSaveClick(object sender, EventArgs e)
		{
			try
			{
				double value = -1;
				bool bhasError = false;
				// Every invalid field shows its own message box, so several can appear in one
				// Save.
				for (int i = 0; i < 12; i++)
				{
					if (!double.TryParse(PolyElements[i].txtA.Text, out value))
					{
						bhasError = true;
						MessageBox.Show("invalid value for Counter " + (i + 1).ToString() + "Value A");
						Log.Warning("invalid value for Counter " + (i + 1).ToString() + "Value A");
					}
					if (!double.TryParse(PolyElements[i].txtB.Text, out value))
					{
						bhasError = true;
						MessageBox.Show("invalid value for Counter " + (i + 1).ToString() + "Value B");
						Log.Warning("invalid value for Counter " + (i + 1).ToString() + "Value B");
					}
					if (!double.TryParse(PolyElements[i].txtC.Text, out value))
					{
						bhasError = true;
						MessageBox.Show("invalid value for Counter " + (i + 1).ToString() + "Value C");
						Log.Warning("invalid value for Counter " + (i + 1).ToString() + "Value C");
					}
					// Once a free slot is found, giPointer is in range and later iterations and
					// later Saves reuse it, even if this Save then fails validation.
					if (giPointer < 0 || giPointer > 11)
					{
						giPointer = Counterbox.GetFreeCounter(config.localvars.gCounterbox, config.localvars.NO_OF_COUNTERS);
					}
					// GetFreeCounter returning -1 means no counterbox is free, and nothing is
					// saved.
					if (giPointer == -1)
					{
						bhasError = true;
						MessageBox.Show("All Counterboxes in use");
						Log.Information("All Counterboxes in use");
					}
				}
				// Values are written only when all 36 fields parsed and a slot exists; the dialog
				// stays open otherwise.
				if (!bhasError)
				{
					for (int i = 0; i < 12; i++)
					{
						config.localvars.gCounterbox[giPointer].Counters[i].dfPolyA = float.Parse(PolyElements[i].txtA.Text);
						config.localvars.gCounterbox[giPointer].Counters[i].dfPolyB = float.Parse(PolyElements[i].txtB.Text);
						config.localvars.gCounterbox[giPointer].Counters[i].dfPolyC = float.Parse(PolyElements[i].txtC.Text);
						config.localvars.gCounterbox[giPointer].Counters[i].stFermenter = PolyElements[i].cmbFermenter.Text;
					}
				    Close();
                }
			}
			catch (Exception ex)
			{
				Log.Warning("Unexpected Exception", ex);
				throw;
			}
		}

		void Button3_Click(object sender, EventArgs e)
		{
			// The pipe is disposed when the block ends, whether or not the reset succeeded.
			using (NewPipe np = new NewPipe(ref MainForm.UsedPipe, config.localvars.TIMEOUT))
			{
				// The box is identified to the other end by its stName, not by its index.
				if (np.ResetCounterAll(config.localvars.gCounterbox[giPointer].stName))
				{
					MessageBox.Show("All Counters cleared");
					Log.Information("All Counterboxes cleared");
				}
				else
				{
					MessageBox.Show("Communication Error");
					Log.Warning("Communication Error");
				}
			}
		}

		void ResetCounter(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			Int32 ncounter;
			// Removing the nine-character "btnReset_" prefix leaves the number, e.g. "btnReset_3"
			// gives 3, then 2 after the decrement below.
			if (Int32.TryParse(button.Name.Remove(0, 9), out ncounter))
			{
				ncounter--;
				// Only zero-based counters 0 to 11 are sent; other numbers are ignored silently.
				if (ncounter >= 0 && ncounter < 12)
				{
					if (giPointer >= 0)
					{
						using (NewPipe np = new NewPipe(ref MainForm.UsedPipe, config.localvars.TIMEOUT))
						{
							if (np.ResetCounterSingle(config.localvars.gCounterbox[giPointer].stName, ncounter))
							{
								MessageBox.Show("Counter cleared");
								Log.Information("Counter cleared");
							}
							else
							{
								MessageBox.Show("Communication Error");
								Log.Warning("Communication Error");
							}
						}
					}
				}
			}
			else
			{
				Log.Information("Could not count parse value " + button.Name.Remove(0, 9));
			}
		}
		
		/// <summary>
		/// KeyPreview is set in the designer, so these keys reach the form even while a text box
		/// has focus.
		/// </summary>
		void CtrConfigKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
			else if (e.Control && e.KeyCode == Keys.S)
			{
				buttonSave.PerformClick();
			}
		}
	}
}
