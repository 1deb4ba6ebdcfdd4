/*
 * Loads optional settings from an XML file in the application's base directory. When the file is
 * missing, Load returns an empty instance whose StartupArguments is null, so callers must check
 * it. The XmlText attribute puts the element's inner text into Setting.Value. Malformed XML makes
 * Deserialize throw.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Oblatix.ManicTime.Common
{
    /// <summary>
    /// ManicTime settings, read from ManicTimeSettings.xml beside the executable, for example:
    /// &lt;ManicTimeSettings&gt;&lt;StartupArguments&gt;/datafolder:D:\ManicTime&lt;/StartupArguments&gt;&lt;/ManicTimeSettings&gt;
    /// </summary>
    public class ManicTimeSettings
    {
        public const string FileName = "ManicTimeSettings.xml";

        public Setting StartupArguments { get; set; }

        public static ManicTimeSettings Load()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            if (!File.Exists(path))
                return new ManicTimeSettings();
            using (var stream = File.OpenRead(path))
                return (ManicTimeSettings)new XmlSerializer(typeof(ManicTimeSettings)).Deserialize(stream);
        }
    }

    public class Setting
    {
        [XmlText]
        public string Value { get; set; }
    }
}
