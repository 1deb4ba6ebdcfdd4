/*
 * Copies the ManicTime database file into a backup folder and can prune older copies. Backup
 * checks the source file and builds the target name. It refuses an existing target unless
 * overwrite is set, then copies and reports through the caller's log delegate. Last, it deletes
 * the surplus dated backups of the same name, and IsDatedBackup decides which files count as
 * dated.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Oblatix.ManicTime.Common.Backup
{
    public class BackupService
    {
        private const string DatabaseFileName = "ManicTime.sdf";
        private const string DateFormat = "yyyy-MM-dd_HH-mm-ss";
        private const string Extension = ".sdf";

        /// <summary>
        /// Copies the database to the backup directory. With a date, the file name is '&lt;name&gt;_&lt;date&gt;.sdf',
        /// otherwise it is the name itself. keepCount keeps only that many newest dated backups of the name.
        /// </summary>
        public void Backup(string databaseDirectory, string backupDirectory, string name, DateTime? date, bool overwrite, int? keepCount, Action<string> log)
        {
            var databasePath = Path.Combine(databaseDirectory, DatabaseFileName);
            // A missing database stops the method before any folder is created or any file is
            // touched.
            if (!File.Exists(databasePath))
                throw new FileNotFoundException("Database file does not exist: " + databasePath, databasePath);

            // Does nothing when the folder already exists.
            Directory.CreateDirectory(backupDirectory);
            var backupPath = Path.Combine(backupDirectory,
                date == null ? name : name + "_" + date.Value.ToString(DateFormat, CultureInfo.InvariantCulture) + Extension);
            // Checked before copying so that the caller gets this message. File.Copy without
            // overwrite would also refuse, but with its own text.
            if (File.Exists(backupPath) && !overwrite)
                throw new IOException("Backup file already exists: " + backupPath);

            File.Copy(databasePath, backupPath, overwrite);
            log("Database backed up to " + backupPath);

            if (keepCount == null)
                return;
            // The date format is fixed-width with the largest unit first, so descending ordinal
            // order is newest first. For example, with keepCount 2, a new dated backup and two
            // older ones sort new, newer, older, and Skip(2) leaves only the oldest to delete. The
            // new backup counts toward keepCount when it is dated, so 0 deletes it too.
            var oldBackups = Directory.GetFiles(backupDirectory, name + "_*" + Extension)
                .Where(f => IsDatedBackup(Path.GetFileName(f), name))
                .OrderByDescending(f => f, StringComparer.Ordinal)
                .Skip(keepCount.Value);
            foreach (var oldBackup in oldBackups)
            {
                File.Delete(oldBackup);
                log("Old backup deleted: " + oldBackup);
            }
        }

        private static bool IsDatedBackup(string fileName, string name)
        {
            DateTime date;
            // The glob guarantees the name, the underscore and the .sdf suffix, so this cuts out
            // the middle. For name "db" and "db_abc.sdf" (length 10), it starts at 3 and takes
            // 10-2-1-4=3 characters, giving "abc". That fails to parse, so the file is never
            // pruned.
            var datePart = fileName.Substring(name.Length + 1, fileName.Length - name.Length - 1 - Extension.Length);
            return DateTime.TryParseExact(datePart, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
