using System;
using System.Globalization;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Reads the dates of SICS replies.
    /// </summary>
    public static class DateTimeHelper
    {
        private static readonly string[] DateFormats = { "dd.MM.yyyy", "yyyy-MM-dd", "dd/MM/yyyy", "dd MM yyyy" };

        /// <summary>
        /// Reads a date written as day.month.year (also yyyy-MM-dd or day/month/year).
        /// </summary>
        public static DateTime ParseDate(string text)
        {
            DateTime date;
            if (text == null || !DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                throw new ResponseParsingException();
            }

            return date;
        }
    }
}
