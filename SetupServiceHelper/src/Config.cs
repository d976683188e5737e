/*
 * Renames a config file beside the executable from its old resource name to its new one, printing
 * the result instead of throwing.
 */
using System;
using System.IO;
using SetupServiceHelper.Properties;

namespace SetupServiceHelper
{
    public static class Config
    {
        public static void Restructure()
        {
            // BaseDirectory is the folder of the running program, not the working directory.
            String currentBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            String oldFile = Path.Combine(currentBaseDirectory, Resources.OldConfigName);
            String newFile = Path.Combine(currentBaseDirectory, Resources.NewConfigName);

            try
            {
                // If a file with the new name already exists, File.Move throws, nothing is
                // overwritten, and the general handler prints the message.
                File.Move(oldFile, newFile);
                Console.WriteLine("Renamed File\n" + oldFile + " \n to \n" + newFile);
            }
            catch (DirectoryNotFoundException)
            {
                Console.WriteLine("No file named " + oldFile + " found!");
            }
            catch(Exception e)
            {
                Console.WriteLine("Config.Restructure() triggered an Exception");
                Console.WriteLine(e.Message);
            }
        }
    }
}
