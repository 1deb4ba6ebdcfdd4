using System.Linq;
using System.Text.RegularExpressions;

namespace Oblatix.ManicTime.Common
{
    /// <summary>
    /// Startup switches of the command line and of the additional arguments from settings.
    /// Command line switches win.
    /// </summary>
    public class StartupArguments
    {
        private const string DataFolderSwitch = "/datafolder:";

        public string DataFolder { get; private set; }

        public StartupArguments(string[] arguments, string additionalArguments)
        {
            // This splits on whitespace but keeps quoted runs together, then drops the quotes. For
            // example, /datafolder:"C:\My Data" becomes /datafolder:C:\My Data.
            var additional = Regex.Matches(additionalArguments ?? "", "(?:\"[^\"]*\"|[^\\s\"])+")
                .Cast<Match>().Select(m => m.Value.Replace("\"", ""));
            // Command line arguments come first, so their switch wins. Empty or blank folder
            // values are skipped.
            DataFolder = arguments.Concat(additional)
                .Where(a => a.StartsWith(DataFolderSwitch, System.StringComparison.OrdinalIgnoreCase))
                .Select(a => a.Substring(DataFolderSwitch.Length).Trim())
                .FirstOrDefault(f => f != "");
        }
    }
}
