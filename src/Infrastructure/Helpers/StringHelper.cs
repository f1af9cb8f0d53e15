/*
 * Converts between integer text and display text using the current culture; conversions throw on
 * text that isn't a valid number.
 */
using System;
using System.Globalization;

namespace IncuBird.Infrastructure.Helpers
{
    public static class StringHelper
    {
        public static string FormatToThousandSeparator(int value)
        {
            // For example, 1234567 becomes "1,234,567" under comma grouping, and 0 stays "0"
            // because of the final 0 placeholder.
            return String.Format("{0:#,0}", value);
        }

        public static string FormatToThousandSeparator(string value)
        {
            return StringHelper.FormatToThousandSeparator(Convert.ToInt32(value));
        }

        public static string FormatToWholeNumber(string value)
        {
            // The single 0 placeholder rounds to a whole number, so "12.7" gives "13".
            return String.Format("{0:0}", Convert.ToDecimal(value));
        }

        public static int GetThousandSeparatorAsInt(string value)
        {
            // NumberStyles.Number accepts group separators, so "1,234" parses to 1234 where comma
            // is the group separator.
            return Int32.Parse(value, NumberStyles.Number);
        }

    }
}
