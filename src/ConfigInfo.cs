/*
 * Reads connection settings (server, two database names, user, password and a CEmulator string)
 * from BHIT.config by XML deserialization and keeps the result in a static field for the whole
 * process. GetInstance loads the file on its first call and then hands every caller that same
 * object. The public parameterless constructor and public property setters are what XmlSerializer
 * uses to rebuild the object from the file.
 */
#region
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
#endregion
namespace BaliciListy 
{
    [Serializable]
    public class ConfigInfo
    {
        /// <summary>
        /// Filled only by GetInstance; it stays null until a load succeeds.
        /// </summary>
        private static ConfigInfo _configInfo;
        private string _server;
        private string _configDatabase;
        private string _workDatabase;
        private string _user;
        private string _password;
		private string _cEmulator;

        public string Server { get { return _server; } set { _server = value; } }
        public string ConfigDatabase { get { return _configDatabase; } set { _configDatabase = value; } }
        public string WorkDatabase { get { return _workDatabase; } set { _workDatabase = value; } }
        public string User { get { return _user; } set { _user = value; } }
        public string Password { get { return _password; } set { _password = value; } }
		public string CEmulator { get { return _cEmulator; } set { _cEmulator = value; } }

        /// <summary>
        /// XmlSerializer calls this before setting the elements found in the file, so any element
        /// missing from BHIT.config stays an empty string, not null.
        /// </summary>
        public ConfigInfo()
        {
            _server = string.Empty;
            _configDatabase = string.Empty;
            _user = string.Empty;
            _password = string.Empty;
            _workDatabase = string.Empty;
			_cEmulator = string.Empty;
        }

		/// <summary>
		/// Arguments are stored as given, with no null or empty check.
		/// </summary>
		public ConfigInfo(string server, string configDatabase, string user, string password, string workDatabase, string cEmulator)
		{
			_server = server;
			_configDatabase = configDatabase;
			_user = user;
			_password = password;
			_workDatabase = workDatabase;
			_cEmulator = cEmulator;
		}

        private static ConfigInfo Load()
        {
            //Prepare the path to the configuration file.
            string codeBase = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            // BHIT.config must sit in the assembly's folder. A missing file throws here.
            using (Stream str = new FileStream(codeBase + @"\BHIT.config", FileMode.Open))
            {
                //Deserialize the configuration from XML
                XmlSerializer formatter = new XmlSerializer(typeof(ConfigInfo));
                // The XML root must match what XmlSerializer expects for ConfigInfo; malformed or
                // mismatched content throws InvalidOperationException here.
                return (ConfigInfo)formatter.Deserialize(str);
            }
        }

        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns>ConfigInfo</returns>
        public static ConfigInfo GetInstance()
        {
            if (_configInfo == null)
            {
                // If Load throws, _configInfo stays null, so the next call tries again.
                _configInfo = ConfigInfo.Load();
            }
            // Because one shared instance is returned, a setter call through any caller changes
            // the values every later caller reads.
            return _configInfo;

        }


    }

}
