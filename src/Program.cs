/*
 * Entry point of the mtc tool. It parses the startup arguments, sets up outputs, settings and
 * logging, builds the Autofac container, then looks up the named command (help when none is given)
 * and runs it. Without /ui, the command runs on the calling thread and any ProcessStartInfo it
 * returns is started at once. With /ui, the command runs on a background task while a WPF
 * application shows the output window. In that case the returned process starts only when the user
 * closes the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using Autofac;
using Oblatix.ManicTime.Common;
using Oblatix.ManicTime.Mtc.Commands;
using Oblatix.ManicTime.Mtc.Outputs;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Ioc;
using Oblatix.ManicTime.Shared.Ioc.Autofac;
using Oblatix.ManicTime.Shared.Logging;
using System.Linq;

namespace Oblatix.ManicTime.Mtc
{
    public class Program
    {
        /// <summary>
        /// Set only with /ui; later steps check it for null to choose between window and console
        /// behaviour.
        /// </summary>
        private static OutputWindow _outputWindow;
        private static ApplicationSettings _applicationSettings;

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                var mtcStartupArguments = new MtcStartupArguments(args);
                // Must run before the container is built, because ConfigureServiceLocator
                // registers _applicationSettings as an instance.
                InitializeOutputAndSettings(mtcStartupArguments);

                try
                {
                    ProcessStartInfo start = null;

                    Output.WriteLine();
                    var serviceLocator = ConfigureServiceLocator(System.Reflection.Assembly.GetExecutingAssembly());
                    var commandName = mtcStartupArguments.Command ?? "help";
                    var commandFactory = serviceLocator.GetInstance<CommandFactory>();
                    var command = commandFactory.Create(commandName);
                    if (_outputWindow != null && command != null)
                        _outputWindow.SetTitle(commandFactory.GetCommandName(command.GetType()));
                    if (command == null)
                    {
                        Output.WriteLine("'{0}' is not a valid command.", mtcStartupArguments.Command);
                        // Without this call the window for an invalid command could never be
                        // closed.
                        if (_outputWindow != null)
                            _outputWindow.AllowClose(null);
                    }
                    else if (_outputWindow != null)
                        System.Threading.Tasks.Task.Factory.StartNew(() => start = command.Execute(mtcStartupArguments.CommandArgs))
                            .ContinueWith(t =>
                            {
                                // A command that throws leaves start null and its exception in
                                // t.Exception. The exception is printed, and the window is still
                                // made closable. StartProcess then receives whatever Execute
                                // returned, but only once the user closes the window.
                                if (t.Exception != null)
                                    Output.WriteLine(t.Exception.ToString());
                                _outputWindow.AllowClose(() => StartProcess(start));
                            });
                    else
                    {
                        start = command.Execute(mtcStartupArguments.CommandArgs);
                        if (start != null)
                            StartProcess(start);
                        Output.WriteLine();
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteError(ex);
                    // Buffered so the output window shows both lines together.
                    Output.StartBuffer();
                    Output.WriteLine("Error executing command: {0}", ex.Message);
                    Output.WriteLine("See log for more details: {0}", ApplicationLog.FilePath);
                    Output.FlushBuffer();
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside command handling, such as during output and settings
                // setup. Only the outputs already added receive this text.
                Output.WriteLine(ex.ToString());
            }
            if (_outputWindow != null)
            {
                var app = new System.Windows.Application();
                // Runs the WPF message loop until the output window closes, which keeps the
                // process alive while the command writes to it.
                app.Run(_outputWindow);
            }
        }

        /// <summary>
        /// A failure to start the process is logged but not shown on any output.
        /// </summary>
        private static void StartProcess(ProcessStartInfo start)
        {
            if (start == null)
                return;
            try
            {
                ApplicationLog.WriteInfo("Starting {0} {1}", start.FileName, start.Arguments);
                Process.Start(start);
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteError(ex);
            }
        }

        private static void InitializeOutputAndSettings(MtcStartupArguments args)
        {
            // Exactly one of window or console is added, and it comes before the log output.
            if (args.Ui)
            {
                _outputWindow = new OutputWindow();
                _outputWindow.Show();
                Output.Outs.Add(_outputWindow);
            }
            else
            {
                Output.Outs.Add(new ConsoleOutput());
            }

            var manicTimeSettings = ManicTimeSettings.Load();
            var additionalArguments = manicTimeSettings.StartupArguments == null ? null : manicTimeSettings.StartupArguments.Value;
            var startupArguments = new StartupArguments(args.AllArguments, additionalArguments);

            _applicationSettings = new ApplicationSettings(startupArguments, manicTimeSettings, null);

            ApplicationLog.FilePath = Path.Combine(_applicationSettings.LogsFolder, "Mtc.log");
            Output.Outs.Add(new ApplicationLogOutput());

            ApplicationLog.WriteStartupInfo(args.AllArguments, additionalArguments);
        }

        private static IServiceLocator ConfigureServiceLocator(params System.Reflection.Assembly[] assemblies)
        {
            var builder = new ContainerBuilder();

            // Each lifetime scope gets its own locator over that scope.
            builder.Register(c => new AutofacServiceLocator(c.Resolve<IComponentContext>())).As<IServiceLocator>().InstancePerLifetimeScope();

            assemblies.Each(a =>
            {
                builder.RegisterAssemblyModules(a);
                // Every IModuleConfigurator type in the assemblies is registered as a singleton so
                // that it can be run once after the build.
                a.GetTypes().Where(t => t.ImplementsInterface<IModuleConfigurator>()).Each(t => builder.RegisterType(t).As<IModuleConfigurator>().SingleInstance());
            });
            builder.RegisterInstance(_applicationSettings);

            // The registration closes over this variable, so resolving IContainer returns the
            // built container.
            IContainer container = null;
            builder.Register(c => container);
            container = builder.Build();

            // Configurators run only after the container is built, so they can resolve services
            // from it.
            container.Resolve<System.Collections.Generic.IEnumerable<IModuleConfigurator>>().Each(mc => mc.Configure());

            return container.Resolve<IServiceLocator>();
        }
    }
}
