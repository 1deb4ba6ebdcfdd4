/*
 * Declares formatted line output, buffer start and flush, and a console-mode toggle.
 */
namespace Oblatix.ManicTime.Mtc.Outputs
{
    public interface IOutput
    {
        void WriteLine(string format, params object[] args);

        void StartBuffer();

        void FlushBuffer();

        void SetConsoleMode(bool consoleMode);
    }
}
