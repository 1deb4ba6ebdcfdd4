/*
 * Static fan-out point for all program output: each call is forwarded, in the order of the list,
 * to every IOutput in Outs. Program fills Outs at startup with either the output window or the
 * console, followed by the application log. A line written before that setup reaches nothing.
 */
using System;
using System.Collections.Generic;
using Oblatix.ManicTime.Mtc.Outputs;

namespace Oblatix.ManicTime.Mtc
{
    public static class Output
    {
        public static List<IOutput> Outs { get; private set; }

        static Output()
        {
            Outs = new List<IOutput>();
        }

        public static void WriteLine()
        {
            WriteLine("");
        }

        public static void WriteLine(string format, params object[] args)
        {
            EachOutput(o => o.WriteLine(format, args));
        }

        public static void StartBuffer()
        {
            EachOutput(o => o.StartBuffer());
        }

        public static void FlushBuffer()
        {
            EachOutput(o => o.FlushBuffer());
        }

        public static void SetConsoleMode(bool consoleMode)
        {
            EachOutput(o => o.SetConsoleMode(consoleMode));
        }

        private static void EachOutput(Action<IOutput> action)
        {
            foreach (var output in Outs)
            {
                action(output);
            }
        }
    }
}
