/*
 * Runs the help, backup and restore commands end to end through the base class's container. The
 * tests check console text, log contents and the bytes of the database and backup files in the
 * temporary folder. Tests that back up or restore first write their own database file, except the
 * log test, which needs the file to be missing so that an error occurs.
 */
using System.IO;
using System.Linq;
using Oblatix.ManicTime.Mtc.Commands.Backup;
using Oblatix.ManicTime.Shared.Logging;
using Xunit;

namespace Oblatix.ManicTime.Mtc.Tests
{
    public class CommandTests : CommandTestBase
    {
        [Fact]
        public void HelpListsCommandsAndShowsCommandUsage()
        {
            Run("help");
            // The asserted spacing is the column layout of the help list, so changing its padding
            // breaks these checks.
            Assert.Contains("backup     Creates ManicTime database backup", Printed);
            Assert.Contains("restore    Restores ManicTime database from backup", Printed);
            // Printed keeps growing across both runs, so this only checks that usage text was
            // added.
            Run("help", "restore");
            Assert.Contains("Usage: mtc restore <backup file path>", Printed);
        }

        [Fact]
        public void CommandFactoryFindsCommandByNameInAnyCase()
        {
            // A mixed-case name still finds the command, and an unknown name gives null rather
            // than throwing.
            Assert.IsType<BackupCommand>(Factory.Create("BackUp"));
            Assert.Null(Factory.Create("unknown"));
        }

        [Fact]
        public void BackupCopiesDatabaseAndRestoreBringsItBack()
        {
            File.WriteAllBytes(DatabasePath, new byte[] { 1, 2, 3 });
            // The backup folder starts empty, so exactly one file should appear, which Single
            // below enforces.
            Run("backup", BackupDirectory, "/d:" + DatabaseDirectory);
            var backup = Directory.GetFiles(BackupDirectory).Single();
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(backup));

            // Overwriting with different bytes shows that the restore, not the earlier contents,
            // produced the final match.
            File.WriteAllBytes(DatabasePath, new byte[] { 4 });
            Run("restore", backup, "/d:" + DatabaseDirectory);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(DatabasePath));
        }

        [Fact]
        public void BackupKeepsOnlyNewestDatedBackupsOfName()
        {
            File.WriteAllText(DatabasePath, "db");
            Directory.CreateDirectory(BackupDirectory);
            // There are two dated backups of the default name and one of another name. With /k:2,
            // the new backup and the newer ManicTime file stay and the older one is deleted. The
            // other name is untouched because pruning matches by name.
            foreach (var old in new[] { "ManicTime_2020-01-01_00-00-00.sdf", "ManicTime_2021-01-01_00-00-00.sdf", "Other_2000-01-01_00-00-00.sdf" })
                File.WriteAllText(Path.Combine(BackupDirectory, old), "old");

            Run("backup", BackupDirectory, "/d:" + DatabaseDirectory, "/k:2");

            var left = Directory.GetFiles(BackupDirectory).Select(Path.GetFileName).ToArray();
            // Three files remain: the new backup, the newer old backup and the file of the other
            // name.
            Assert.Equal(3, left.Length);
            Assert.DoesNotContain("ManicTime_2020-01-01_00-00-00.sdf", left);
            Assert.Contains("ManicTime_2021-01-01_00-00-00.sdf", left);
            Assert.Contains("Other_2000-01-01_00-00-00.sdf", left);
        }

        [Fact]
        public void BackupToExistingFileNeedsOverwrite()
        {
            File.WriteAllText(DatabasePath, "new");
            Directory.CreateDirectory(BackupDirectory);
            var backup = Path.Combine(BackupDirectory, "mine.sdf");
            File.WriteAllText(backup, "old");

            // /f: names the exact file. Without /o, the existing file causes the error and keeps
            // its old contents.
            Run("backup", BackupDirectory, "/d:" + DatabaseDirectory, "/f:mine.sdf");
            Assert.Contains("Error backing up database: Backup file already exists", Printed);
            Assert.Equal("old", File.ReadAllText(backup));

            // /o allows replacing the file, so the current database contents overwrite it.
            Run("backup", BackupDirectory, "/d:" + DatabaseDirectory, "/f:mine.sdf", "/o");
            Assert.Equal("new", File.ReadAllText(backup));
        }

        [Fact]
        public void BackupWithArgumentErrorCopiesNothing()
        {
            File.WriteAllText(DatabasePath, "db");
            // Setting both /f: and /n: is rejected before any copy, so the backup folder is not
            // even created.
            Run("backup", BackupDirectory, "/d:" + DatabaseDirectory, "/f:a.sdf", "/n:a");
            Assert.Contains("Backup name and file name cannot be both set", Printed);
            Assert.False(Directory.Exists(BackupDirectory));
        }

        [Fact]
        public void RestoreReplacesDatabaseAndReturnsShellCommand()
        {
            File.WriteAllText(DatabasePath, "current");
            var backup = Path.Combine(Folder, "backup.sdf");
            File.WriteAllText(backup, "backup");

            // /c: and /ca: come back as the file name and arguments of the returned start info.
            var start = Run("restore", backup, "/d:" + DatabaseDirectory, "/c:notepad", "/ca:readme.txt");

            Assert.Equal("backup", File.ReadAllText(DatabasePath));
            Assert.Equal("notepad", start.FileName);
            Assert.Equal("readme.txt", start.Arguments);
        }

        [Fact]
        public void RestoreOfMissingBackupLeavesDatabase()
        {
            File.WriteAllText(DatabasePath, "current");
            // A missing backup makes Run return null and leaves the current database unchanged.
            Assert.Null(Run("restore", Path.Combine(Folder, "missing.sdf"), "/d:" + DatabaseDirectory));
            Assert.Contains("Error restoring database: Backup file does not exist", Printed);
            Assert.Equal("current", File.ReadAllText(DatabasePath));
        }

        [Fact]
        public void PrintedLinesAndErrorsLandInLog()
        {
            // No database file exists here, so the backup fails. The log must hold both the
            // printed error line and the exception type name.
            Run("backup", BackupDirectory, "/d:" + DatabaseDirectory);
            var log = File.ReadAllText(ApplicationLog.FilePath);
            Assert.Contains("Error backing up database: Database file does not exist", log);
            Assert.Contains("System.IO.FileNotFoundException", log);
        }
    }
}
