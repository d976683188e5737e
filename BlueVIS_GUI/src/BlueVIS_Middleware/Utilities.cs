using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;

namespace BlueVIS_Middleware
{
    /// <summary>Helpers of the middleware: SQL quoting, password hashing, Unix timestamps, file places.</summary>
    public static class Utilities
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The value as an escaped SQL string literal; null gives ''.</summary>
        public static string QuoteString(string value)
        {
            return "'" + MySqlHelper.EscapeString(value ?? "") + "'";
        }

        /// <summary>One-way hash of a password, as stored in EvteRex_User.UserPassword.</summary>
        public static string EncryptPassword(string password)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>Unix time in whole seconds; a local time is converted to UTC first.</summary>
        public static string GetTimestamp(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Local)
            {
                dateTime = dateTime.ToUniversalTime();
            }
            return ((long)Math.Floor((dateTime - Epoch).TotalSeconds)).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The UTC time of a Unix timestamp in seconds.</summary>
        public static DateTime GetDateTime(double unixSeconds)
        {
            return Epoch.AddSeconds(unixSeconds);
        }

        public static DateTime GetDateTimeNow()
        {
            return DateTime.UtcNow;
        }

        /// <summary>Path of a file of the program in a special folder (EvteRex\BlueVIS below it); the folder is created.</summary>
        public static string CreateFilePath(string fileName, Environment.SpecialFolder folder)
        {
            var directory = Path.Combine(Environment.GetFolderPath(folder), "EvteRex", "BlueVIS");
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, fileName);
        }
    }
}
