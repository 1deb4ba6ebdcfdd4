/*
 * Splits the raw program arguments into the /ui switch, the command name, and the words that
 * follow the command.
 */
using System.Linq;
using Oblatix.ManicTime.Shared.Helpers;

namespace Oblatix.ManicTime.Mtc
{
    public class MtcStartupArguments
    {
        private const string UiToken = "/ui";
        public bool Ui { get; set; }
        public string Command { get; set; }
        public string[] CommandArgs { get; set; }
        public string[] AllArguments { get; set; }

        public MtcStartupArguments(string[] args)
        {
            AllArguments = args;
            var i = 0;
            // Slash words before the command are skipped, and only /ui (in any letter case) is
            // recorded. The first other word is the command, and everything after it is passed on
            // unchanged. Example: ['/ui','backup','c:\b'] gives Ui true, Command 'backup' and
            // CommandArgs ['c:\b']; when no such word exists, Command and CommandArgs stay null.
            foreach (var arg in args)
            {
                i++;
                if (arg.EqualsIgnoringCase(UiToken))
                {
                    Ui = true;
                    continue;
                }
                if (arg.StartsWith("/"))
                    continue;

                Command = arg;
                CommandArgs = args.Skip(i).ToArray();
                break;
            }
        }
    }
}
