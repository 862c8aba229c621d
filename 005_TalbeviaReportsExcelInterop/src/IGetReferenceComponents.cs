/*
 * Splits a reference string into a ReferenceComponentsInfo value that describes its parts.
 */
namespace Talbevia.Reports.ExcelInterop;

public interface IGetReferenceComponents
{
    ReferenceComponentsInfo Get(string reference);
}
