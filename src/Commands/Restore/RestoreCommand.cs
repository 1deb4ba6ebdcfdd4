/*
 * Restores a database by copying a backup file to ManicTime.sdf in a chosen or default directory,
 * then optionally returns a shell command for the caller to run. Execute first parses the
 * arguments and checks that the backup file and the directory exist. It then moves any current
 * database aside to a .restoretemp file, retrying if the move fails, and copies the backup into
 * place. If the copy fails, the moved database is put back. Any failure is logged and reported,
 * and Execute then returns null instead of a process start description.
 */
namespace Oblatix.ManicTime.Mtc.Commands.Restore
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Common;
    using Shared.Logging;

    public class RestoreCommand : ICommand
    {
        private readonly ApplicationSettings _applicationSettings;

        public string Info
        {
            get
            {
                return "Restores ManicTime database from backup";
            }
        }

        public RestoreCommand(ApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        public void Help()
        {
            Output.WriteLine(Info);
            Output.WriteLine("Warning: ManicTime must not be running during restore");
            Output.WriteLine();
            Output.WriteLine("Usage: mtc restore <backup file path> [/d:<db directory>] [/c:<shell command>]");
            Output.WriteLine("                                      [/ca:<shell command args>]");
            Output.WriteLine();
            Output.WriteLine("  <backup file path>       Backup file path");
            Output.WriteLine("  /d:<db directory>        Database directory");
            Output.WriteLine("                           If not set, default database directory will be used");
            Output.WriteLine("  /c:<shell command>       Shell command to execute after restore");
            Output.WriteLine("  /ca:<shell command args> Shell command arguments");
            Output.WriteLine("");
            Output.WriteLine("Example:  mtc restore c:\\backup\\ManicTime.sdf");
        }

        public ProcessStartInfo Execute(string[] args)
        {
            RestoreCommandArguments parsedArgs = new RestoreCommandArguments(args);
            if (!String.IsNullOrEmpty(parsedArgs.Error))
            {
                Output.WriteLine(parsedArgs.Error);
                return null;
            }

            // Without /d:, the folder from the injected settings is used.
            string dbDirectory = parsedArgs.DatabaseDirectory ?? _applicationSettings.LocalSettingsFolder;

            try
            {
                if (!File.Exists(parsedArgs.BackupFilePath))
                {
                    throw new FileNotFoundException("Backup file does not exist");
                }
                if (!Directory.Exists(dbDirectory))
                {
                    throw new DirectoryNotFoundException("Database directory does not exist");
                }

                // The database file name is fixed; only its directory varies.
                string currentDbFilePath = Path.Combine(dbDirectory, "ManicTime.sdf");
                string tempCurrentDbFilePath = currentDbFilePath + ".restoretemp";
                bool currentDbFileMoved = false;
                if (File.Exists(currentDbFilePath))
                {
                    // A temp file left by an earlier run would make File.Move fail, so it is
                    // deleted first. After a successful restore, the replaced database stays at
                    // this temp path until the next restore.
                    if (File.Exists(tempCurrentDbFilePath))
                    {
                        File.Delete(tempCurrentDbFilePath);
                        Output.WriteLine("Temporary database deleted");
                    }

                    // Three attempts with a five second pause between them give the user time to
                    // close ManicTime, as the retry message asks.
                    int tryTimes = 3;
                    for (int i = 0; i < tryTimes; i++)
                    {
                        Output.WriteLine("Moving current database to temporary location.");
                        try
                        {
                            File.Move(currentDbFilePath, tempCurrentDbFilePath);
                            currentDbFileMoved = true;
                            break;
                        }
                        catch (IOException exception)
                        {
                            // Example: a failure at i = 0 leaves 2 attempts, at i = 1 leaves 1
                            // (singular "attempt"), and at i = 2 leaves 0, so the IOException is
                            // rethrown to the outer handler.
                            int timesLeft = tryTimes - i - 1;
                            if (timesLeft == 0)
                            {
                                throw;
                            }
                            ApplicationLog.WriteError(exception);
                            // Placeholder {2} is the pause in seconds and must match the Sleep
                            // below.
                            Output.WriteLine("Unable to move the database. Please make sure ManicTime is not running." +
                                "\nRetrying in {2} seconds. {0} {1} left.",
                                timesLeft, timesLeft == 1 ? "attempt" : "attempts", 5);
                            Thread.Sleep(TimeSpan.FromSeconds(5));
                        }
                    }
                    if (!currentDbFileMoved)
                    {
                        Output.WriteLine("Error restoring database.");
                        return null;
                    }
                }

                try
                {
                    Output.WriteLine("Restoring database from '{0}' to '{1}'", parsedArgs.BackupFilePath, currentDbFilePath);
                    // There is no overwrite flag, so this copy relies on the target path being
                    // free. It is free here because any existing database was just moved away.
                    File.Copy(parsedArgs.BackupFilePath, currentDbFilePath);
                    Output.WriteLine("Database restored successfully!");
                }
                catch (Exception)
                {
                    // Only a database that was actually moved is moved back. Rethrowing lets the
                    // outer handler log and report the copy error.
                    if (currentDbFileMoved)
                    {
                        File.Move(tempCurrentDbFilePath, currentDbFilePath);
                        Output.WriteLine("Current database moved back to original location.");
                    }
                    throw;
                }

                // The command is not started here; the caller receives it as a ProcessStartInfo,
                // or null when no /c: command was parsed.
                return parsedArgs.ShellCommand == null
                    ? null
                    : new ProcessStartInfo(parsedArgs.ShellCommand, parsedArgs.ShellCommandArguments);
            }
            catch (Exception exception)
            {
                // Exceptions from the existence checks, the move, the copy or the move back all
                // end here, so Execute reports them and returns null rather than throwing.
                ApplicationLog.WriteError(exception);
                Output.WriteLine("Error restoring database: {0}\nSee log for more details:\n{1}",
                    exception.Message, ApplicationLog.FilePath);
            }
            return null;
        }
    }
}
