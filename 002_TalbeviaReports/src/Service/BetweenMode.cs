/*
 * Chooses whether a between comparison treats strings whole or character by character.
 */
namespace Talbevia.Reports.Service
{
    public enum BetweenMode
    {
        WholeString,
        CharByChar,
    }
}
