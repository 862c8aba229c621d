/*
 * Formats one character as a SendKeys string.
 */
namespace Talbevia.Reports.WinApi
{
    public interface ISendKeysCharFormatter
    {
        string Format(char character);
    }
}
