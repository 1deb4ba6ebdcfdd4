/*
 * Gives each test a fresh random temporary folder with a db subfolder, and routes the log and a
 * captured console into it. It builds an Autofac container with the three commands, one
 * CommandFactory, one BackupService and the settings. Run creates a command by name and executes
 * it. Dispose clears the outputs and deletes the folder. The assembly attribute turns off parallel
 * tests because the console, ApplicationLog.FilePath and Output.Outs are shared by the whole
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Autofac;
using Oblatix.ManicTime.Common;
using Oblatix.ManicTime.Common.Backup;
using Oblatix.ManicTime.Mtc.Commands;
using Oblatix.ManicTime.Mtc.Commands.Backup;
using Oblatix.ManicTime.Mtc.Commands.Help;
using Oblatix.ManicTime.Mtc.Commands.Restore;
using Oblatix.ManicTime.Mtc.Outputs;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Ioc.Autofac;
using Oblatix.ManicTime.Shared.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Oblatix.ManicTime.Mtc.Tests
{
    /// <summary>
    /// Joins the commands as MtcModule and Program do, with console and log output, over a temporary folder.
    /// </summary>
    public abstract class CommandTestBase : IDisposable
    {
        private readonly StringWriter _console = new StringWriter();
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly CommandFactory Factory;

        protected string DatabaseDirectory { get { return Path.Combine(Folder, "db"); } }
        protected string DatabasePath { get { return Path.Combine(DatabaseDirectory, "ManicTime.sdf"); } }
        protected string BackupDirectory { get { return Path.Combine(Folder, "backup"); } }
        protected string Printed { get { return _console.ToString(); } }

        protected CommandTestBase()
        {
            Directory.CreateDirectory(DatabaseDirectory);
            // The data-folder switch points local settings at the temporary folder, so the log
            // goes to Folder\Logs\Mtc.log and is deleted with it.
            var settings = new ApplicationSettings(new StartupArguments(new[] { "/datafolder:" + Folder }, null), new ManicTimeSettings(), null);
            ApplicationLog.FilePath = Path.Combine(settings.LogsFolder, "Mtc.log");
            Console.SetOut(_console);
            // Clearing first drops outputs left over from an earlier test, because this list
            // outlives each test instance.
            Output.Outs.Clear();
            Output.Outs.Add(new ConsoleOutput());
            Output.Outs.Add(new ApplicationLogOutput());

            var commandTypes = new[] { typeof(HelpCommand), typeof(BackupCommand), typeof(RestoreCommand) };
            var builder = new ContainerBuilder();
            commandTypes.Each(t => builder.RegisterType(t));
            // Resolving IComponentContext, rather than keeping c, gives a context that still works
            // after registration. The factory can then build commands with their dependencies from
            // the container.
            builder.Register(c => new CommandFactory(commandTypes, c.Resolve<IComponentContext>().Resolve)).SingleInstance();
            builder.RegisterType<BackupService>().SingleInstance();
            builder.RegisterInstance(settings);
            Factory = new AutofacServiceLocator(builder.Build()).GetInstance<CommandFactory>();
        }

        protected ProcessStartInfo Run(string command, params string[] args)
        {
            // Only known command names may be passed, because the tests show that Create returns
            // null for an unknown name.
            return Factory.Create(command).Execute(args);
        }

        public void Dispose()
        {
            Output.Outs.Clear();
            // The recursive delete removes the database, backup and log files together.
            Directory.Delete(Folder, true);
        }
    }
}
