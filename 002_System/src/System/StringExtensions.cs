/*
 * String helpers for joining a list into one line, for null and blank tests that forward to the
 * string methods so they can be called on a null reference, and for a case-insensitive test for
 * the word true.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// Each value after the first is preceded by "; ", so ["a", "b"] gives "a; b" and an empty
        /// list gives "".
        /// </summary>
        public static string AsSemicolonSeparatedString(this IList<string> values)
        {
            string newValue = "";
            bool first = true;
            foreach (string value in values)
            {
                if (!first)
                {
                    newValue += "; ";
                }
                first = false;
                newValue += value;
            }

            return newValue;
        }

        public static string AsCommaSeparatedString<T>(this IList<T> values)
        {
            return string.Join(", ", values);
        }

        public static bool NotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhitespace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        // A configuration flag as App.config writes it: "true" in any case.
        public static bool IsTrue(this string value)
        {
            // Null gives false, and so does padded text such as " true", because nothing is
            // trimmed.
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
