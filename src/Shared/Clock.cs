/*
 * Wraps DateTime.Now so that local-time reads go through one call.
 */
using System;

namespace Oblatix.ManicTime.Shared
{
    public static class Clock
    {
        public static DateTime DateTimeNow()
        {
            return DateTime.Now;
        }
    }
}
