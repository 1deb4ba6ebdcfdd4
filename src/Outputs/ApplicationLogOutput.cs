/*
 * Output target that writes each line to the application log as an info entry straight away;
 * buffer and console-mode calls do nothing here.
 */
using Oblatix.ManicTime.Shared.Logging;

namespace Oblatix.ManicTime.Mtc.Outputs
{
    public class ApplicationLogOutput : IOutput
    {
        public void WriteLine(string format, params object[] args)
        {
            ApplicationLog.WriteInfo(format, args);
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
