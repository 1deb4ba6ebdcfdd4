/*
 * Maps command names typed on the command line to command types, and creates instances through the
 * resolve delegate passed to the constructor, so the factory itself holds no container. A type's
 * command name is its class name without the 'Command' suffix, and names are compared
 * case-insensitively.
 */
using System;
using System.Linq;
using Oblatix.ManicTime.Shared.Helpers;

namespace Oblatix.ManicTime.Mtc.Commands
{
    public class CommandFactory
    {
        private const string CommandSuffix = "Command";

        private readonly Type[] _commandTypes;
        private readonly Func<Type, object> _resolveCommand;

        public CommandFactory(Type[] commandTypes, Func<Type, object> resolveCommand)
        {
            _commandTypes = commandTypes;
            _resolveCommand = resolveCommand;
        }

        public ICommand[] CreateAll()
        {
            // Resolves one instance for each known type, including types whose name lacks the
            // suffix.
            return _commandTypes.Select(t => (ICommand)_resolveCommand(t)).ToArray();
        }

        public ICommand Create(string name)
        {
            var commandTypes = FindCommandTypes(name);
            if (commandTypes.Length == 0)
                return null;
            // Two types can share a name when they differ only by namespace or letter case, such
            // as two classes called BackupCommand. That case is reported as an error instead of
            // picking one of them.
            if (commandTypes.Length > 1)
                throw new ArgumentException(string.Format("Multiple commands with name '{0}' found: {1}", name, string.Join(", ", commandTypes.Select(t => t.FullName))));
           return (ICommand)_resolveCommand(commandTypes.Single());
        }

        /// <summary>
        /// Full command name without command suffix. For example, for 'DeleteCommand' result will be 'Delete'
        /// </summary>
        public string GetCommandName(Type commandType)
        {
            // A type without the suffix gets an empty name, so an ordinary command name never
            // selects it.
            if (!commandType.Name.EndsWith(CommandSuffix, StringComparison.InvariantCultureIgnoreCase))
                return "";
            return commandType.Name.Left(commandType.Name.Length - CommandSuffix.Length);
        }

        private Type[] FindCommandTypes(string name)
        {
            return _commandTypes.Where(t => GetCommandName(t).EqualsIgnoringCase(name)).ToArray();
        }
    }
}
