
namespace Talbevia.Reports.Functions.Common
{
    /// <summary>
    /// Reads a cell value as a boolean the way Excel does: TRUE and FALSE, a number (zero is
    /// false), or the text "TRUE"/"FALSE" in any case or "1"/"0".
    /// </summary>
    public class TryCoerceToBooleanService : ITryCoerceToBoolean
    {
        public bool? TryCoerce(object value)
        {
            switch (value)
            {
                case bool boolean:
                    return boolean;
                case double number:
                    return number != 0;
                case int number:
                    return number != 0;
                case string text when bool.TryParse(text.Trim(), out var parsed):
                    return parsed;
                case string text when text.Trim() == "1":
                    return true;
                case string text when text.Trim() == "0":
                    return false;
                default:
                    return null;
            }
        }
    }
}
