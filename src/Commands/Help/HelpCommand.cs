/*
 * Prints help. Given a known command name, it shows that command's own usage text; otherwise it
 * lists every other registered command with its one-line Info. Output is switched to console mode
 * and buffered, so the output window receives the whole text in one write.
 */
using System.Diagnostics;
using System.Linq;

namespace Oblatix.ManicTime.Mtc.Commands.Help
{
    public class HelpCommand : ICommand
    {
        private readonly CommandFactory _commandFactory;
        public string Info
        {
            get { return "Displays help for selected command"; }
        }

        public HelpCommand(CommandFactory commandFactory)
        {
            _commandFactory = commandFactory;
        }

        public void Help()
        {
            Output.WriteLine("usage: mtc help <command>");
        }

        public ProcessStartInfo Execute(string[] args)
        {
            Output.SetConsoleMode(true);
            Output.StartBuffer();

            // Args are null when no command was typed and Program falls back to help. An unknown
            // name also leads to the general list.
            var command = args == null || args.Length == 0 ? null : _commandFactory.Create(args[0]);
            if (command == null)
                DisplayHelp();
            else
                command.Help();

            Output.FlushBuffer();
            return null;
        }

        public void DisplayHelp()
        {
            Output.WriteLine("usage: mtc [/ui] <command> [<args>]");
            Output.WriteLine();
            Output.WriteLine("Available commands:");
            // Leaves the help command itself out of the list.
            var commands = _commandFactory.CreateAll().Where(c => c.GetType() != GetType()).ToArray();
            foreach (var command in commands)
            {
                // The name is lower-cased and left-aligned in a 10-character field, so the
                // descriptions line up.
                Output.WriteLine("  {0, -10} {1}", _commandFactory.GetCommandName(command.GetType()).ToLowerInvariant(), command.Info);
            }
            Output.WriteLine();
            Output.WriteLine("Run 'mtc help <command>' for more help on each command.");
        }
    }
}
