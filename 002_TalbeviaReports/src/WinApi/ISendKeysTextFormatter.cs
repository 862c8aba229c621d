/*
 * Formats a whole text string for SendKeys.
 */
namespace Talbevia.Reports.WinApi
{
    public interface ISendKeysTextFormatter
    {
        string Format(string text);
    }
}
