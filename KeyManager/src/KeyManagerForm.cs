/*
 * Shows and edits the four 32-bit hex parts of one key slot in the shared Globalvars key table,
 * and writes slots to the device through a named pipe on a worker thread. FillForm copies the
 * selected slot, dongle serial and key state into the controls. ButtonWriteClick parses the boxes
 * back into the table and ThreadFunction sends that one slot. GetKey_Click loads matching .key
 * files into ValidLicenses and MultiLicenseThread writes each of them. The worker threads read the
 * static fields gv, indexOfSelectedKey, ValidLicenses and UsedPipe, so these must be set before a
 * thread starts; after each write the UI thread joins it, shows the wait dialog and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;

using VeldaDor;
using EvteRexLogger;

using KeyManager.Properties;

using Microsoft.Extensions.DependencyInjection;

namespace KeyManager
{
  public partial class KeyManagerForm:Form
  {

    #region attributes

    /// <summary>
    /// Holds the four key part boxes in order, so box i maps to Keys[i] of the selected slot in
    /// FillForm, ButtonWriteClick and the paste handler.
    /// </summary>
    private readonly List<TextBox> LicenseKeyTextBoxes = new List<TextBox>();

    /// <summary>
    /// These are placeholders: each click creates a new Thread, because a thread that has already
    /// run cannot be started again.
    /// </summary>
    private Thread thread = new Thread(ThreadFunction);
    private Thread multiThread = new Thread(MultiLicenseThread);

    private readonly WaitForm waitForm = new WaitForm();

    private const int pipeTimeout = 5000;

    /// <summary>
    /// Passed by ref into every NewPipe, so the pipe field is shared by all worker threads.
    /// </summary>
    private static NamedPipeClientStream UsedPipe;

    #endregion

    #region properties

    private static ILog<KeyManagerForm> Log { get; } = LogProvider.GetLogger()
        .GetService<ILog<KeyManagerForm>>();

    /// <summary>
    /// Static so the static thread functions can reach the key table; each new form replaces it.
    /// </summary>
    public static Globalvars gv;
    public static int indexOfSelectedKey;
    /// <summary>
    /// Read once when the type loads and used as the wait dialog's main timer interval after each
    /// write.
    /// </summary>
    private static readonly int timeout = Settings.Default.Timeout;
    /// <summary>
    /// The text length at which a key part box moves focus on; the boxes' MaxLength is 8.
    /// </summary>
    private static readonly int keyTupelLength = Settings.Default.KeyTupelLength;

    #endregion


    #region constructor

    /// <summary>
    /// Stores the caller's Globalvars in the static gv, then adds the paste handler to the four
    /// boxes once InitializeComponent has created them.
    /// </summary>
    public KeyManagerForm(ref Globalvars v)
    {
      gv=v;
      InitializeComponent();
      LicenseKeyTextBoxes.Add(textBoxKeyTupel1);
      LicenseKeyTextBoxes.Add(textBoxKeyTupel2);
      LicenseKeyTextBoxes.Add(textBoxKeyTupel3);
      LicenseKeyTextBoxes.Add(textBoxKeyTupel4);
      foreach (var initTextbox in LicenseKeyTextBoxes)
      {
          initTextbox.KeyPress += Keypressed;
      }
    }

    #endregion

    #region Keypressed
    private void Keypressed(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == (char)22 && ModifierKeys == Keys.Control) /* STRG + V */
      {
        // ValidateInput shows its own message and returns null on bad input. A four-part result
        // fills the boxes, a longer one clears them, and a single part leaves them unchanged.
        List<string> parts = LicenceManagerTools.ValidateInput(Clipboard.GetText().Trim());

        if (parts == null)
        {
          return;
        }

        if (parts.Count == 4)
        {
          for (int i=0; i<4; i++)
          {
            LicenseKeyTextBoxes[i].Text = parts[i];
          }
        }
        if (parts.Count > 4)
        {
          for (int i=0; i<4; i++)
          {
            LicenseKeyTextBoxes[i].Text = null;
          }
          MessageBox.Show("Invalid Key.");
        }
      }

    }
    #endregion

    #region FillForm
    private void FillForm()
    {
      // Combo indexes 0-3 select slots 0-3, and index 4 (OPC Key) selects slot 15.
      int keyNr = comboBoxKey.SelectedIndex;

      if (keyNr==4)
      {
        keyNr=15;
      }

      serialNumberLabel.Text=gv.gDongleID.ToString();
      for (int i=0; i<4; i++)
      {
        // Each part is shown as eight uppercase hex digits, e.g. 255 becomes 000000FF.
        LicenseKeyTextBoxes[i].Text=gv.gKey.Keys[keyNr].Keys[i].ToString("X8");
      }
      enabledFermenterNumberLable.Text=gv.gKeyState.iFermenter.ToString();
      if (gv.gKeyState.bLog)
      {
        lblLog.Text = "enabled";
      }
      else
      {
        lblLog.Text = "disabled";
      }
      if (gv.gKeyState.bOPC)
      {
        lblOPC.Text = "enabled";
      }
      else
      {
        lblOPC.Text = "disabled";
      }

    }
    #endregion

    #region ThreadFunction
    /// <summary>
    /// Runs on the worker thread: it writes only the slot in indexOfSelectedKey and shows a failure
    /// message from that thread.
    /// </summary>
    private static void ThreadFunction()
    {
      Log.Debug("Calling " + MethodBase.GetCurrentMethod().Name);
      using (NewPipe newPipe = new NewPipe(ref UsedPipe, pipeTimeout))
      {
        if (!newPipe.WriteKeys(gv.gKey, indexOfSelectedKey))
        {
          MessageBox.Show("Communication Error");
        }
      }
    }
    #endregion

    #region MultiLicenseThread
    private static void MultiLicenseThread()
    {
      Log.Debug("Calling " + MethodBase.GetCurrentMethod().Name);
      // Returns at once if nothing has been loaded. Otherwise it copies each license into its slot
      // and writes it, keeps going after a failure, and reports failures once at the end.
      if (ValidLicenses == null || ValidLicenses.Count == 0)
      {
        return;
      }
      using (NewPipe newPipe = new NewPipe(ref UsedPipe, pipeTimeout))
      {
        bool communicationError = false;
        foreach (License license in ValidLicenses)
        {
          gv.gKey.Keys[license.KeyNumber].Keys = license.KeyPartsInt.ToArray();
          if (!newPipe.WriteKeys(gv.gKey, license.KeyNumber))
          {
            communicationError = true;
          }
        }
        if (communicationError)
        {
          MessageBox.Show("Communication Error");
        }
      }
    }
    #endregion



    #region EnableControls
    private void EnableControls()
    {
      buttonWrite.Enabled = true;
      comboBoxKey.Enabled = true;
    }
    #endregion

    #region DisableControls
    private void DisableControls()
    {
      buttonWrite.Enabled = false;
      comboBoxKey.Enabled = false;
    }
    #endregion



    #region events

    private void GetKey_Click(object sender, EventArgs e)
    {
      try
      {
        // Key files must be named "<serial>_*.key" in ProgramFiles\EvteRex\BlueVis. The serial is
        // read from the label, so FillForm must have run first, as Form1Load ensures.
        string licuserpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "EvteRex", "BlueVis");
        List<string> allKeyFiles = new List<string>();
        ValidLicenses = new List<License>();

        string sn = serialNumberLabel.Text;
        // Matches only names that start with the displayed serial and an underscore, e.g. serial
        // 1234 matches 1234_Fermenter_2.key.
        allKeyFiles.AddRange(Directory.GetFiles(licuserpath, sn + "_*.key"));


        if (allKeyFiles.Count != 0)
        {
          var names = new List<string>();
          ValidLicenses = new List<License>();

          /* check if valid */
          foreach (string s in allKeyFiles)
          {
            License license = new License(s);

            // Skips a file whose parts already equal its slot, so reading the same files again
            // reports nothing new.
            bool isIdentical = gv.gKey.Keys[license.KeyNumber].Keys.SequenceEqual(license.KeyPartsInt);
            if (license.IsValid && !isIdentical)
            {
              ValidLicenses.Add(license);
              names.Add(license.Description);
            }
          }


          if (ValidLicenses.Count > 0)
          {
            multiThread = new Thread(MultiLicenseThread)
            {
              Name = "Communication Thread "
            };
            multiThread.Start();

            // The UI thread blocks until all writes finish. The wait dialog then runs its full
            // timeout before the form refreshes from gv.
            multiThread.Join();
            waitForm.ShowDialog(timeout);

            FillForm();
            string listOfKeys = string.Join("\r\n  ", names);
            MessageBox.Show("The following Keys have been found and successfully read: \n " + listOfKeys, "Key import successful!");
          }
          else
          {
            MessageBox.Show("No new/valid Keys found.");
          }
        }
        else
        {
          MessageBox.Show("No .key files found.");
        }
      }
      catch (Exception ex)
      {
        Log.Warning("Unexpected Exception", ex);
        // Rethrows after logging, so the exception still reaches the caller.
        throw;
      }
    } // end GetKey




    private void Form1Load(object sender, EventArgs e)
    {
      // Selects slot 0 first so that FillForm never indexes Keys with -1.
      comboBoxKey.SelectedIndex = 0;
      FillForm();
    }


    private void ButtonWriteClick(object sender, EventArgs e)
    {
      try
      {
        // Records the last box that failed to parse, with -1 meaning all four parsed. Parts that
        // did parse are already stored in gv even when another part fails.
        int test = -1;
        int keyNr = comboBoxKey.SelectedIndex;
        if (keyNr==4)
        {
          keyNr=15;
        }
        for (int i=0; i<4; i++)
        {
          bool result = uint.TryParse (LicenseKeyTextBoxes[i].Text,
            NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint neuerKey);

          if (result)
          {
            gv.gKey.Keys[keyNr].Keys[i]=neuerKey;
          }
          else
          {
            test=i;
          }
        }
        if (test>=0)
        {
          // test is 0-3 here, so the message reads "0 / i" for box i.
          MessageBox.Show("Illegal Key " + (test/4).ToString() + " / " + (test%4).ToString());
          return;
        }
        DisableControls();

        // Set before the thread starts, because ThreadFunction reads it from the static field.
        indexOfSelectedKey=keyNr;

        thread = new Thread(ThreadFunction){Name = "Communication Thread "};
        thread.Start();

        thread.Join();
        waitForm.ShowDialog(timeout);

        FillForm();
        EnableControls();
      }
      catch (Exception ex)
      {
        Log.Warning("Unexpected Exception", ex);
        throw;
      }
    }


    private void Form1KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode==Keys.Escape)
      {
        Close();
      }
    }



    private void ComboBoxKeySelectionChangeCommitted(object sender, EventArgs e)
    {
      FillForm();
      // After the slot changes, focus moves on to the first key box.
      SelectNextControl((Control)sender, true, true, true, true);
    }

    private void TupelTextBox_TextChanged(object sender, EventArgs e)
    {
      TextBox textBox = sender as TextBox;
      // Focus moves on once a box holds keyTupelLength characters.
      if (textBox != null && textBox.Text.Length == keyTupelLength)
      {
        SelectNextControl((Control)sender, true, true, true, true);
      }
    }

    private void TupelTextBox_MouseClick(object sender, MouseEventArgs e)
    {
      TextBox textBox = sender as TextBox;
      // Selects the whole part so that typing replaces it.
      textBox?.SelectAll();
    }
    #endregion

    /// <summary>
    /// Shared between GetKey_Click, which fills it, and MultiLicenseThread, which writes it; each
    /// import replaces it.
    /// </summary>
    public static List<License> ValidLicenses { get; set; }
  }
}
