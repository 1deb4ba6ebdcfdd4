/*
 * Appends timestamped lines to one log file whose path is set through the static FilePath. Info,
 * error and startup messages each become one line, written by the shared Write method.
 */
using System;
using System.IO;

namespace Oblatix.ManicTime.Shared.Logging
{
    public static class ApplicationLog
    {
        public static string FilePath { get; set; }

        public static void WriteInfo(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        public static void WriteError(Exception exception)
        {
            // The exception's ToString adds its type, message and stack trace, so the log keeps
            // full details.
            Write("Error: " + exception);
        }

        public static void WriteStartupInfo(string[] arguments, string additionalArguments)
        {
            Write(string.Format("Started with arguments: {0}; additional arguments: {1}", string.Join(" ", arguments), additionalArguments));
        }

        private static void Write(string line)
        {
            // Creates the log folder on every write, so the first line works in a new folder.
            // FilePath must be set before any write.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // Each line is a local timestamp from Clock in year-month-day hour:minute:second form,
            // a space, the text and a newline.
            File.AppendAllText(FilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", Clock.DateTimeNow(), line, Environment.NewLine));
        }
    }
}
