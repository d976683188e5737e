/*
 * Static helpers for key text. ValidateInput splits pasted text into space-separated parts, and
 * JustValidate checks a list of parts read from a file; both require each checked part to be
 * exactly eight hex digits. KeyEncoder and KeyDecoder convert between a string and the Base64 form
 * of its UTF-8 bytes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace KeyManager
{
  public class LicenceManagerTools
  {

    #region ValidateInput
    /// <summary>
    ///  Splits the input string into key tupels and
    ///  checks that each tupel is an 8 digit hex number
    /// </summary>
    /// <param name="input"></param>
    /// <returns>the key tupels, or null if the input is invalid</returns>
    public static List<string> ValidateInput (string input)
    {
      bool vldInput = true;
      // This is the number of parts checked. Input of 8-17 characters counts as a single part,
      // e.g. "0000000A 0000000B" has 17 characters, so only the first part is checked.
      int Size = 4;

      input.Trim();

      if ((input.Length >= 8) && (input.Length <= 17))
      {
        Size = 1;
      }
      // Unset entries stay '\0', so a missing ':' or '\r' only adds a NUL delimiter.
      char[] delimiterChars = new char[2];
      if (input.Contains(':'))
      {
        delimiterChars[0]=':';
      }
      if (input.Contains('\r'))
      {
        delimiterChars[1]='\r';
      }

      string[] selection = input.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);

      if (input.Contains(':'))
      {
        // A length of 35 fits four 8-digit parts with three spaces; such text after a ':' label
        // becomes the piece that is parsed.
        if (selection[1].Trim().Length == 35)
        {
          selection[0]=null;
          selection[0]=selection[1];
          if (input.Contains('\n'))
          {
            selection[2]=null;
          }
        }
        else
        {
          selection[1]=null;
          if (selection.Count()>2)
          {
            for (int i = selection.Count()-2; i >= 2; i--)
            {
              selection[i] = null;
            }
          }
        }
      }
      if (input.Contains('\n'))
      {
        selection[1]=null;

      }
      // Only the first piece is split on spaces into parts; the other pieces are not used.
      string tmpFirst = selection[0].Trim();

      char[] delimiterChars2 = new[] {' '};

      string[] tmpSplit = tmpFirst.Split(delimiterChars2, StringSplitOptions.RemoveEmptyEntries);


      for (int i = 0; i < Size; i++)
      {
        if (tmpSplit[i].Length != 8)
        {
          // Wrong-length parts are set to null, which also makes IsHex return false for them.
          tmpSplit[i]=null;
          vldInput=false;
        }
      }
      for (int i = 0; i < Size; i++)
      {
        vldInput=vldInput && IsHex(tmpSplit[i]);
      }
      List<string> output = new List<string>();
      if (vldInput)
      {
        // Adds every part, not only the Size checked ones, so callers can see a count above four.
        output.AddRange(tmpSplit);
      }
      else
      {
        output= null;
        // Shows the message itself; callers only test for null.
        MessageBox.Show("Invalid Key.");
      }

      return output;
    }
    #endregion

    /// <summary>
    /// Accepts only 0-9, a-f and A-F, and returns true for an empty sequence.
    /// </summary>
    private static bool IsHex(IEnumerable<char> chars)
    {
      if (chars == null)
        return false;
      foreach (var c in chars)
      {
        bool isHex = ((c >= '0' && c <= '9') ||
                        (c >= 'a' && c <= 'f') ||
                        (c >= 'A' && c <= 'F'));

        if (!isHex)
          return false;
      }

      return true;
    }

    public static string KeyEncoder(string input)
    {
      return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(input));
    }

    public static string KeyDecoder(string input)
    {
      byte[] encodedDataAsBytes = Convert.FromBase64String(input);
      return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
    }

    public static bool JustValidate(List<string> input)
    {
      bool vldInput = true;
      int Size = 4;
      string tmpFirst = "";

      // With fewer than four entries the joined text stays empty, so Size stays 4 and all four
      // entries are checked.
      if (input.Count >= 4)
      {
        tmpFirst = input[0] + " " 
          + input[1] + " " 
          + input[2] + " " 
          + input[3];
      }
      tmpFirst.Trim();

      if ((tmpFirst.Length >= 8) && (tmpFirst.Length <= 17))
      {
        Size = 1;
      }

      for (int i = 0; i < Size; i++)
      {
        if (input[i].Length != 8)
        {
          // Changes the caller's list in place.
          input[i] = null;
          vldInput = false;
        }
      }
      for (int i = 0; i < Size; i++)
      {
        vldInput = vldInput && IsHex(input[i]);
      }
      return vldInput;
    }

  }
}
