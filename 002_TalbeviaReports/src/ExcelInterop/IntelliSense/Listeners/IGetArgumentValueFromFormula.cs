/*
 * Extracts an argument's text from a formula by an optional argument index.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
public interface IGetArgumentValueFromFormula
{
string GetArgumentValue( string formula , int? argumentIndex );
}
}
