/*
 * Checks startup rules without the container: how leading switches are split from the command and
 * its arguments, and the order in which the local settings folder is chosen from the command line,
 * the settings file and the default.
 */
using System;
using System.IO;
using Oblatix.ManicTime.Common;
using Xunit;

namespace Oblatix.ManicTime.Mtc.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StartupArgumentsSkipSwitchesBeforeCommand()
        {
            // Leading switches are startup options. The first other word is the command, and
            // everything after it, including /o, is the command's arguments.
            var args = new MtcStartupArguments(new[] { "/datafolder:x", "/UI", "backup", "dir", "/o" });
            Assert.True(args.Ui);
            Assert.Equal("backup", args.Command);
            Assert.Equal(new[] { "dir", "/o" }, args.CommandArgs);
        }

        [Fact]
        public void SettingsFolderComesFromCommandLineThenSettingsFileThenDefault()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ManicTimeSettings.FileName);
            // Written beside the test binaries, where Load looks. The quoted folder with a space
            // checks that quotes are stripped from one argument, and /x is ignored.
            File.WriteAllText(file, "<ManicTimeSettings><StartupArguments>/x /datafolder:\"C:\\My Data\"</StartupArguments></ManicTimeSettings>");
            try
            {
                Assert.Equal(@"C:\My Data", LocalSettingsFolder());
                // A data-folder switch on the command line wins over the one in the file.
                Assert.Equal("cmd", LocalSettingsFolder("/datafolder:cmd"));
            }
            finally
            {
                // Deleted in finally so that a failed assertion leaves no file behind to affect
                // later runs.
                File.Delete(file);
            }
            // With the file gone and no switch, the default folder applies.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ManicTime"), LocalSettingsFolder());
        }

        private static string LocalSettingsFolder(params string[] arguments)
        {
            var manicTimeSettings = ManicTimeSettings.Load();
            var additionalArguments = manicTimeSettings.StartupArguments == null ? null : manicTimeSettings.StartupArguments.Value;
            // The file's StartupArguments text becomes the additional arguments, as when settings
            // are assembled at startup.
            return new ApplicationSettings(new StartupArguments(arguments, additionalArguments), manicTimeSettings, null).LocalSettingsFolder;
        }
    }
}
