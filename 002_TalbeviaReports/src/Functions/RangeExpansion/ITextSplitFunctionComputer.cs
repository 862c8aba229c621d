/*
 * Splits text on a delimiter into a 2-D object array.
 */
namespace Talbevia.Reports.Functions.RangeExpansion
{
public interface ITextSplitFunctionComputer
{
object[ , ] Compute( string text, string delimiter );
}
}
