/*
 * Works out the folder for local settings and logs. An explicit folder comes first, then the
 * data-folder startup switch, then a ManicTime folder under local application data.
 */
using System;
using System.IO;

namespace Oblatix.ManicTime.Common
{
    public class ApplicationSettings
    {
        public string LocalSettingsFolder { get; private set; }

        public string LogsFolder
        {
            // Derived on each read, so a settings folder D:\MT gives D:\MT\Logs.
            get { return Path.Combine(LocalSettingsFolder, "Logs"); }
        }

        public ApplicationSettings(StartupArguments startupArguments, ManicTimeSettings manicTimeSettings, string localSettingsFolder)
        {
            LocalSettingsFolder = localSettingsFolder ?? startupArguments.DataFolder
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ManicTime");
        }
    }
}
