/*
 * One suggestion: its value plus an additional description string.
 */
namespace Talbevia.Reports.ExcelInterop.IntelliSense
{
public interface IPotentialArgumentValue
{
string Value { get; }
string AdditionalDescription { get; }
}
}
