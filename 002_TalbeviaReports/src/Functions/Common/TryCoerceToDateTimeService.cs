using System;
using System.Globalization;

namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Reads a date typed as text in the user's culture, as Excel would take it.
    /// </summary>
    public class TryCoerceToDateTimeService : ITryCoerceToDateTime
    {
        public DateTime? TryCoerce(string value)
        {
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out var date))
                return date;

            return null;
        }
    }
}
