/*
 * Dialog that lists sensors reported over a Bluetooth serial link and hands the chosen sensor's RF
 * ID and Modbus ID back to the parent Config form. Loading and the refresh button both call
 * RefreshList, which opens the port, reads the sensor list, closes the port, then fills one row
 * per sensor. Select copies the selected row into the parent form and closes; Escape closes
 * without choosing.
 */
using System;
using System.Windows.Forms;
using ArcComLibDotNet;
using System.IO.Ports;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using EvteRexLogger;

namespace ModbusServiceConfig
{
	public partial class HamiltonBluetooth : Form
	{
		private static ILog<HamiltonBluetooth> Log { get; } = LogProvider.GetLogger().GetService<ILog<HamiltonBluetooth>>();
		private readonly Config parentform;
		private readonly string gstComport;
		
		public HamiltonBluetooth(string stComport, Config Parentform)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			gstComport = stComport;
			// Parent form that receives the selection in Button1_Click.
			parentform = Parentform;
			InitializeComponent();
		}
		
		void HamiltonBluetooth_Load(object sender, EventArgs e)
		{
			RefreshList();
		}
		
		private void RefreshList()
		{
			try
			{
				AbstractCommunication coms = new BluetoothCommunication();
				listView1.Items.Clear();
				// Only names containing "COM" are queried; otherwise the list stays empty after
				// clearing.
				if (gstComport.Contains("COM"))
				{
					List<SensorProperties> SensorList = new List<SensorProperties>();
					// Port number is the name minus its first three characters, e.g. "COM7" gives
					// 7.
					coms.OpenComPort(int.Parse(gstComport.Remove(0,3)),1200,1200);
					coms.GetSensorList(SensorList);
					coms.CloseComPort();
					foreach (SensorProperties hs in SensorList)
					{
						byte[] target = new byte[8];
						// The six address bytes go into positions 2 to 7 of a zeroed eight-byte
						// buffer, so positions 0 and 1 stay zero.
						Buffer.BlockCopy(hs.rfAddress, 0, target, 2, 6);
						UInt64 uka = BitConverter.ToUInt64(target, 0);
						// "X6" writes the value as hexadecimal padded to at least six digits.
						listView1.Items.Add(uka.ToString("X6"));
						ListViewItem item = listView1.FindItemWithText(uka.ToString("X6"));
						item.SubItems.Add(hs.pmc1Name);
						item.SubItems.Add(hs.modbusAddress.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Unexpected Exception", ex);
				throw;
			}
		}
		
		void Button1_Click(object sender, EventArgs e)
		{
			try
			{
				ListView.SelectedIndexCollection indexCollection = listView1.SelectedIndices;
				if (indexCollection != null && indexCollection.Count > 0)
				{
					parentform.gstRFid = listView1.Items[indexCollection[0]].Text;
					// Sub-item 2 is the Modbus ID column; text that is not a number from 0 to
					// 65535 throws, is logged and rethrown.
					parentform.giRfModId = Convert.ToUInt16(listView1.Items[indexCollection[0]].SubItems[2].Text);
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
			RefreshList();
		}
		
		void HamiltonBluetoothKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}
	}
}
