/*
 * Builds one license from a .key file. The content is Base64 text that decodes to space-separated
 * hex parts, and the file name supplies the serial, description and slot. The name is split on '_'
 * and '.', so 1234_Fermenter_2.key gives serial 1234, KeyNumber 1 and Description "Fermenter 2".
 * Exceptions are logged and not thrown, which leaves the properties partly set and IsValid false
 * if validation was not reached.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

using EvteRexLogger;

using Microsoft.Extensions.DependencyInjection;

namespace KeyManager
{

  public class License
  {

    #region properties

    private static ILog<License> Log { get; } = LogProvider.GetLogger()
        .GetService<ILog<License>>();

    public List<string> KeyPartsHex { get; set; }
    public List<uint> KeyPartsInt { get; set; }
    public int KeyNumber { get; set; }
    public int SerialNumber { get; set; }
    public string Description { get; set; }
    public bool IsValid { get; set; }

    #endregion

    #region constructor
    public License(string licenceFile)
    {
      ReadLicenceFromFile(licenceFile);
    }

    private void ReadLicenceFromFile(string licenceFile)
    {
      try
      {
        KeyPartsHex = new List<string>();
        KeyPartsInt = new List<uint>();

        string encodedText;
        using (StreamReader reader = new StreamReader(licenceFile))
        {
          encodedText = reader.ReadToEnd();
        }

        string key = LicenceManagerTools.KeyDecoder(encodedText);
        List<string> tmp = new List<string>();
        tmp.AddRange(key.Split(new[] { ' ', '\r' }));

        for (int i = 0; i < 4; i++)
        {
          KeyPartsHex.Add(tmp[i]);
          // A part that fails to parse is stored as 0; IsValid catches the bad text.
          uint.TryParse(tmp[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint tmp2);
          KeyPartsInt.Add(tmp2);
        }

        // Validates the full split list, which may set bad entries to null.
        IsValid = LicenceManagerTools.JustValidate(tmp);

        tmp.Clear();
        tmp.AddRange(Path.GetFileName(licenceFile).Split(new[] { '_', '.' }));

        KeyNumber = System.Convert.ToInt32(tmp[2]) - 1;  // Smallest value = 1, but stored in array (index starts at 0). So we have to decrement by 1.

        StringBuilder stb = new StringBuilder(tmp[1]);
        // Joins every name piece from index 2 up to, but not including, the extension onto the
        // description.
        for (int i = 2; i < tmp.Count - 1; i++)
        {
          stb.Append(" " + tmp[i]);
        }

        tmp.Clear();

        Description = stb.ToString();

        string SerienNummer2 = Path.GetFileName(licenceFile);
        var tmpSplit2 = new List<string>();
        tmpSplit2.AddRange(SerienNummer2.Split(new[] { '_' }));
        SerialNumber = System.Convert.ToInt32(tmpSplit2[0]);

      }
      catch (FileNotFoundException ex)
      {
        MessageBox.Show("File not found.");
        Log.Warning("File not found.", ex);
        return;
      }
      catch (System.Exception ex)
      {
        Log.Warning("Unexpected Exception", ex);
      }
    }
    #endregion


  }
}
