/*
 * Common contract for commands: info text, help printout, argument execution.
 */
namespace Oblatix.ManicTime.Mtc.Commands
{
    using System.Diagnostics;

    public interface ICommand
    {
        string Info { get; }

        void Help();

        ProcessStartInfo Execute(string[] args);
    }
}
