/*
 * Output target that writes each line straight to the console using composite formatting; buffer
 * and console-mode calls do nothing here.
 */
using System;

namespace Oblatix.ManicTime.Mtc.Outputs
{
    public class ConsoleOutput : IOutput
    {
        public void WriteLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public void StartBuffer()
        {
        }

        public void FlushBuffer()
        {
        }

        public void SetConsoleMode(bool consoleMode)
        {
        }
    }
}
