/*
 * Scores, as a double, how similar two strings are.
 */
namespace Talbevia.Reports.Util.StringSimilarity
{
    public interface IGetStringSimilarity
    {
        double GetSimilarity(string firstText, string secondText);
    }
}
