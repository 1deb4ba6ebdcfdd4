/*
 * String, sequence and type helpers: truncation, case-insensitive comparison, per-item actions and
 * interface checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Oblatix.ManicTime.Shared.Helpers
{
    public static class Extensions
    {
        public static string Left(this string value, int length)
        {
            // "abcdef".Left(3) gives "abc". A length at or above the string's own returns the
            // string unchanged.
            return value.Length <= length ? value : value.Substring(0, length);
        }

        public static bool EqualsIgnoringCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        public static void Each<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        public static bool ImplementsInterface<T>(this Type type)
        {
            // Looks only at the interfaces that the type implements, so an interface type checked
            // against itself gives false.
            return type.GetInterfaces().Contains(typeof(T));
        }
    }
}
