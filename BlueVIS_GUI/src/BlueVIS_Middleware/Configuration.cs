using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace BlueVIS_Middleware
{
    // A simple encapsulation of the database type which is used to run BlueVis
    // Normal: MYSQL
    public class Configuration
    {
        private static readonly bool _setDefault = false;
        private static int _ConfigurationVersion = 1;
        private static bool _useDummyValues = false;
        private static bool _createDummyValues = false;
        private static int _numFermenter = 12;
        private static int _numSensorsPerGroup = 20;
        private static int _numGroups = 7;
        private static Configuration _config = null;
        private static readonly string _configuration_file_name = "main.conf";

        // default values to fill in at first start
        // later they are read from main.conf XML-File
        private string _language = Configuration.Languages.English;
        private string _dbType = Configuration.DbType.MySQL2;
        private string _dbServer = "127.0.0.1";
        private string _dbPort = "3306";
        private string _dbUser = "BlueVis";
        private string _dbPassword = "<db-password>";
        private string _dbName = "bluevis";
        private int _intervalRefreshValues = 5000; // Time interval in Milliseconds as integer
        private static int _decimalToUse = 5;

        private Configuration()
        {
            var configurationDictionary = ConfigurationFromXML();
            try
            {
                if (configurationDictionary != null && !Convert.ToBoolean(configurationDictionary["_setDefaults"]))
                {
                    _dbType = configurationDictionary["_dbType"];
                    _dbServer = configurationDictionary["_dbServer"];
                    _dbPort = configurationDictionary["_dbPort"];
                    _dbUser = configurationDictionary["_dbUser"];
                    _dbName = configurationDictionary["_dbName"];
                    _dbPassword = DecodePassword(configurationDictionary["_dbPassword"]);
                    _intervalRefreshValues = Convert.ToInt32(configurationDictionary["_intervalRefreshValues"]);
                    _useDummyValues = Convert.ToBoolean(configurationDictionary["useDummyValues"]);
                    _createDummyValues = Convert.ToBoolean(configurationDictionary["createDummyValues"]);
                    _ConfigurationVersion = Convert.ToInt32(configurationDictionary["_ConfigurationVersion"]);
                    _language = configurationDictionary["_language"];
                    _decimalToUse = Convert.ToInt32(configurationDictionary["_decimalToUse"]);
                    _numFermenter = Convert.ToInt32(configurationDictionary["_numFermenter"]);
                    _numGroups = Convert.ToInt32(configurationDictionary["_numGroups"]);
                    _numSensorsPerGroup = Convert.ToInt32(configurationDictionary["_numSensorsPerGroup"]);
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error-992, Error read configuration", e);
            }
        }

        /// <summary>
        /// Gets the singleton instance of this configuration settings.
        /// Fills the static _config on first call.
        /// </summary>

        public static Configuration GetInstance()
        {
            if (_config == null)
            {
                _config = new Configuration();
                _config.SaveConfiguration();
            }
            return _config;
        }

        #region setter and getter

        /// <summary>database type
        /// hide seter is for internal use
        /// saves automatically to main.conf in Common User
        /// </summary>
        internal string DBType
        {
            get
            {
                return _dbType;
            }
            set
            {
                _dbType = value;
                SaveConfiguration();
            }
        }

        /// <summary>Gets and sets the name of the database
        /// hide setter for internal use 
        /// saves automatically to main.conf in Common User
        /// </summary>
        internal string DBName
        {
            get
            {
                return _dbName;
            }
            set
            {
                if (_dbName != value)
                {
                    _dbName = value;
                    SaveConfiguration();
                }
            }
        }

        /// <summary> Gets the IP-Adress or machine-name of the database,
        /// hide setter for internal use
        /// saves automatically to main.conf in Common User
        /// </summary>
        internal string DBServer
        {
            get
            {
                return _dbServer;
            }
            set
            {
                _dbServer = value;
                SaveConfiguration();
            }
        }

        /// <summary>Gets the network port that will be used when trying to establish a connection to the database
        /// hide setter for internal use
        /// saves automatically to main.conf in Common User
        /// </summary>
        internal string DBPort
        {
            get
            {
                return _dbPort;
            }
            set
            {
                _dbPort = value;
                SaveConfiguration();
            }
        }

        /// <summary>Gets the username for the database -> needs read/write access to it.
        /// hide setter for internal use
        /// saves automatically to main.conf in Common User
        /// </summary>
        internal string DBUser
        {
            get
            {
                return _dbUser;
            }
            set
            {
                _dbUser = value;
                SaveConfiguration();
            }
        }

        /// <summary>Gets the password for the database user.
        /// hide setter for internal use
        /// saves automatically to main.conf in Common User
        /// </summary>
        internal string DBPassword
        {
            get
            {
                return _dbPassword;
            }
            set
            {
                _dbPassword = value;
                SaveConfiguration();
            }
        }

        /// <summary>
        /// gets and sets the interval Time which will be used to update all sensor values to the current selected one.
        /// </summary>
        public int IntervalRefreshValues
        {
            get
            {
                return _intervalRefreshValues;
            }
            internal set
            {
                _intervalRefreshValues = value;
                SaveConfiguration();
            }
        }

        /// <summary>Gets flag if its a demo database with dummy values</summary>
        internal bool UseDummyValues
        {
            get
            {
                return _useDummyValues;
            }
            set
            {
                _useDummyValues = value;
                SaveConfiguration();
            }
        }

        /// <summary>Gets flag if it needs to be generated a new dummy values</summary>
        internal bool CreateDummyValues
        {
            get
            {
                return _createDummyValues;
            }
            set
            {
                _createDummyValues = value;
                SaveConfiguration();
            }
        }

        /// <summary>Fermenter number</summary>
        internal int numFermenter
        {
            get
            {
                return _numFermenter;
            }
            set
            {
                _numFermenter = value;
                SaveConfiguration();
            }
        }

        /// <summary>number of groups, like GPRSS, HarvestController, TempuratureSensors</summary>
        internal int numGroups
        {
            get
            {
                return _numGroups;
            }
            set
            {
                _numGroups = value;
                SaveConfiguration();
            }
        }

        /// <summary>sensors per group like GPRSS, HarvestController, TempuratureSensors</summary>
        internal int numSensorsPerGroup
        {
            get
            {
                return _numSensorsPerGroup;
            }
            set
            {
                _numSensorsPerGroup = value;
                SaveConfiguration();
            }
        }

        /// <summary>
        /// Gets the current/selected language
        /// </summary>
        public string CurrentLanguage
        {
            get
            {
                return _language;
            }

            internal set
            {
                _language = value;
                SaveConfiguration();
            }
        }

        public int DecimalPlacesToUse { get=> _decimalToUse; internal set { _decimalToUse = value; SaveConfiguration(); } }


        #endregion setter and getter

        /// <summary>
        /// Save current configuration to main.conf
        /// </summary>
        private void SaveConfiguration()
        {
            ConfigurationToXML();
        }

        private void ConfigurationToXML()
        {
            var configurationDictionary = new Dictionary<string, string>()
            {
                {"_dbType", _dbType},
                {"_dbServer", _dbServer},
                {"_dbPort", _dbPort},
                {"_dbUser", _dbUser },
                {"_dbPassword", EncryptPassword(_dbPassword)},
                {"_dbName", _dbName },
                {"_intervalRefreshValues", _intervalRefreshValues.ToString()},
                {"useDummyValues", _useDummyValues.ToString()},
                {"createDummyValues", _createDummyValues.ToString() },
                {"_setDefault", _setDefault.ToString() },
                {"_ConfigurationVersion", _ConfigurationVersion.ToString() },
                {"_language", _language },
                {"_setDefaults", _setDefault.ToString() },
                {"_decimalToUse", _decimalToUse.ToString() },
                {"_numFermenter", _numFermenter.ToString() },
                {"_numGroups", _numGroups.ToString() },
                {"_numSensorsPerGroup", _numSensorsPerGroup.ToString() }
            };

            try
            {
                var xmlElements = new XElement("Configuration",
                    from keyValue in configurationDictionary
                    select new XElement(keyValue.Key, keyValue.Value));

                var location = Utilities.CreateFilePath(_configuration_file_name, Environment.SpecialFolder.CommonApplicationData);
                xmlElements.Save(location);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warning("Error-993, $ConfigurationToXML", e);
            }

        }

        private string EncryptPassword(string plainText)
        {
            if (plainText != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(bytes);
            }
            throw new ArgumentException("Unexpected parameter");
        }

        private static string DecodePassword(string base64EncodedData)
        {
            byte[] decodedPassword = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(decodedPassword);
        }

        private static Dictionary<string, string> ConfigurationFromXML()
        {
            var configSettingsDictionary = new Dictionary<string, string>();
            try
            {
                XElement configurationXmlElements = XElement.Load(Utilities.CreateFilePath(_configuration_file_name, Environment.SpecialFolder.CommonApplicationData));
                XElement xmlElements = new XElement(configurationXmlElements);

                foreach (XElement xmlElement in xmlElements.Elements())
                {
                    configSettingsDictionary.Add(xmlElement.Name.LocalName, xmlElement.Value);
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error-991, Error read configuration", e);
            }
            return configSettingsDictionary;
        }

        public static class DbType
        {
            public const string MySQL2 = "mysql2";
        }

        public static class Languages
        {
            public const string English = "english";
        }

        private static ILog<Configuration> Log { get; } = LogProvider.GetLogger().GetService<ILog<Configuration>>();
    }
}
