/*
 * Implements the backup command. BackupCommandArguments parses the words after the command name
 * into checked settings, or into one error message. BackupCommand.Execute turns those settings
 * into a single BackupService.Backup call. All parsing happens in the arguments constructor, so
 * Execute only reads the resulting properties and stops when an error was recorded. Missing values
 * are filled in at call time: the database directory falls back to the local settings folder, and
 * the name falls back to a fixed default. Backup failures are logged and printed rather than
 * rethrown, and Execute returns null on every path, so no follow-up process is started.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Oblatix.ManicTime.Common;
using Oblatix.ManicTime.Common.Backup;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Logging;

namespace Oblatix.ManicTime.Mtc.Commands.Backup
{
    public class BackupCommand : ICommand
    {
        private readonly ApplicationSettings _applicationSettings;
        private readonly BackupService _backupService;
        public string Info
        {
            get { return "Creates ManicTime database backup"; }
        }

        public BackupCommand(ApplicationSettings applicationSettings, BackupService backupService)
        {
            _applicationSettings = applicationSettings;
            _backupService = backupService;
        }

        public void Help()
        {
            Output.WriteLine(Info);
            Output.WriteLine();
            Output.WriteLine("Usage: mtc backup <backup directory> [/d:<db directory>]");
            Output.WriteLine("                                     [/f:<file name> | /n:<name>]");
            Output.WriteLine("                                     [/o | /k:<keep backup count>]");
            Output.WriteLine();
            Output.WriteLine("  <backup directory> Backup directory");
            Output.WriteLine("  /d:<db directory>  Database directory");
            Output.WriteLine("                     If not set, default database directory will be used");
            Output.WriteLine("  /f:<name>          Backup file name");
            Output.WriteLine("  /n:<name>          Backup name");
            Output.WriteLine("                     File name will be generated using current date");
            Output.WriteLine("  /o                 Overwrite existing backup");
            Output.WriteLine("  /k:<keep count>    Number of backups to keep - older backups will be deleted");
            Output.WriteLine("");
            Output.WriteLine("Example:  mtc backup c:\\backup");
        }

        public ProcessStartInfo Execute(string[] args)
        {
            // Parsing stops at the first problem, so when Error is non-empty the other properties
            // may be only partly filled.
            var commandArguments = new BackupCommandArguments(args);
            if (!string.IsNullOrEmpty(commandArguments.Error))
            {
                Output.WriteLine(commandArguments.Error);
                return null;
            }
            // A /d: value takes priority over the configured local settings folder.
            var databaseDirectory = commandArguments.DatabaseDirectory ?? _applicationSettings.LocalSettingsFolder;
            try
            {
                // With /f: the given file name is passed and the timestamp is null. Otherwise the
                // /n: name or the default is passed together with the current time from Clock.
                // Example: 'mtc backup c:\backup /n:Work /k:3' passes the name Work, the current
                // time, overwrite false and keep count 3. Every message from the service is
                // forwarded to Output.
                _backupService.Backup(databaseDirectory, commandArguments.BackupDirectory,
                    commandArguments.BackupFileName ?? commandArguments.BackupName ?? "ManicTime",
                    commandArguments.BackupFileName == null ? (DateTime?)Clock.DateTimeNow() : null,
                    commandArguments.OverwriteOld, commandArguments.NoOfBackupsToKeep, format => Output.WriteLine(format));
            }
            catch (Exception ex)
            {
                // The exception is handled here, so the outer handler in Program never sees backup
                // failures. The full exception goes to the log, and only its message goes to the
                // outputs.
                ApplicationLog.WriteError(ex);
                Output.WriteLine("Error backing up database: {0}", ex.Message);
                Output.WriteLine("See log for more details: {0}", ApplicationLog.FilePath);
            }
            return null;
        }
    }

    /// <summary>
    /// The first word is always taken as the backup directory, even when it starts with a slash.
    /// Every later word must be a recognised option, and a repeated option keeps its last value.
    /// </summary>
    public class BackupCommandArguments
    {
        public string Error { get; private set; }
        public string BackupDirectory { get; private set; }
        public string DatabaseDirectory { get; private set; }
        public string BackupFileName { get; private set; }
        public string BackupName { get; private set; }
        public bool OverwriteOld { get; private set; }
        public int? NoOfBackupsToKeep { get; private set; }

        public BackupCommandArguments(string[] args)
        {
            // With no arguments BackupDirectory stays null, which is reported after the loop.
            if (args.Length > 0)
                BackupDirectory = args[0];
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
                else if (arg.StartsWith("/f:"))
                {
                    BackupFileName = GetArgumentValue(arg);
                    if (string.IsNullOrEmpty(BackupFileName))
                    {
                        Error = "Invalid backup file name";
                        return;
                    }
                }
                else if (arg.StartsWith("/n:"))
                {
                    BackupName = GetArgumentValue(arg);
                    if (string.IsNullOrEmpty(BackupName))
                    {
                        Error = "Invalid backup name";
                        return;
                    }
                }
                else if (arg == "/o")
                    OverwriteOld = true;
                else if (arg.StartsWith("/k:"))
                {
                    var numberOfBackupsString = GetArgumentValue(arg);
                    int numberOfBackups;
                    // A parse failure, zero or a negative number all give the same error, so a
                    // stored keep count is at least 1.
                    if (!int.TryParse(numberOfBackupsString, out numberOfBackups) || numberOfBackups <= 0)
                    {
                        Error = "Invalid number of backups";
                        return;
                    }
                    NoOfBackupsToKeep = numberOfBackups;
                }
                else
                {
                    // Option prefixes are compared case-sensitively, so '/D:x' or '/O' end up
                    // here.
                    Error = "Invalid command argument: " + arg;
                    return;
                }
            }
            // These combination checks run only after every argument has been accepted.
            if (BackupDirectory == null)
            {
                Error = "Backup directory not set";
                return;
            }
            if (BackupName != null && BackupFileName != null)
            {
                Error = "Backup name and file name cannot be both set";
                return;
            }
            // NoOfBackupsToKeep is nullable and the lifted comparison is false when it is null, so
            // this triggers only when both /o and a /k: count are given.
            if (OverwriteOld && NoOfBackupsToKeep > 0)
            {
                Error = "Overwrite old and number of backups to keep cannot be both set";
                return;
            }
        }

        /// <summary>
        /// Splits at the first colon only and trims the rest; no colon or a blank remainder gives
        /// null. For example '/d: C:\Data ' yields 'C:\Data', because the colon inside the path is
        /// not used for splitting.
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
