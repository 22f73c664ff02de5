using System;
using System.IO;

namespace Acc4Service.Core.Data
{
    /// <summary>
    /// The data settings: the connection string of the database.
    /// </summary>
    public class DataSettings
    {
        public string DataConnectionString { get; set; }
    }

    /// <summary>
    /// Reads the data settings from App_Data/Settings.txt beside the program, one "Name: value"
    /// a line.
    /// </summary>
    public class DataSettingsManager
    {
        public virtual DataSettings LoadSettings()
        {
            var settings = new DataSettings();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Settings.txt");
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf(':');
                if (separator > 0 && line.Substring(0, separator).Trim() == "DataConnectionString")
                    settings.DataConnectionString = line.Substring(separator + 1).Trim();
            }
            return settings;
        }
    }
}
