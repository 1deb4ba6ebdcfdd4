/*
 * Parses the restore command's arguments in its constructor into a backup file path, an optional
 * database directory, and an optional shell command with its arguments. The first problem found is
 * recorded in Error. The first word is always the backup file path, and the remaining words must
 * be /d:, /c: or /ca: options, with a repeated option keeping its last value.
 */
using System.Linq;

namespace Oblatix.ManicTime.Mtc.Commands.Restore
{
    public class RestoreCommandArguments
    {
        public string Error { get; private set; }
        public string BackupFilePath { get; private set; }
        public string DatabaseDirectory { get; private set; }
        public string ShellCommand { get; private set; }
        public string ShellCommandArguments { get; private set; }

        public RestoreCommandArguments(string[] args)
        {
            if (args.Length > 0)
                BackupFilePath = args[0];
            foreach (var arg in args.Skip(1))
            {
                if (arg.StartsWith("/d:"))
                {
                    DatabaseDirectory = GetArgumentValue(arg);
                    if (string.IsNullOrEmpty(DatabaseDirectory))
                    {
                        Error = "Invalid database directory";
                        return;
                    }
                }
                else if (arg.StartsWith("/c:"))
                {
                    ShellCommand = GetArgumentValue(arg);
                    if (string.IsNullOrEmpty(ShellCommand))
                    {
                        Error = "Invalid shell command";
                        return;
                    }
                }
                else if (arg.StartsWith("/ca:"))
                {
                    // '/ca:x' does not start with '/c:' because its third character differs, so
                    // the order of these checks does not matter. An empty /ca: value leaves
                    // ShellCommandArguments null without an error.
                    ShellCommandArguments = GetArgumentValue(arg);
                }
                else
                {
                    Error = "Invalid command argument: " + arg;
                    return;
                }
            }

            // This check comes after the loop, so an unknown option is reported in preference to a
            // missing path.
            if (BackupFilePath == null)
                Error = "Backup file path not set";
        }

        /// <summary>
        /// Returns the trimmed text after the first colon, or null when nothing but whitespace
        /// follows it.
        /// </summary>
        private static string GetArgumentValue(string arg)
        {
            var index = arg.IndexOf(':');
            if (index != -1)
            {
                var val = arg.Substring(index + 1);
                if (val.Trim() != "")
                    return val.Trim();
            }
            return null;
        }
    }
}
