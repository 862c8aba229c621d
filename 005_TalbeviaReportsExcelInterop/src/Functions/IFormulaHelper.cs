/*
 * Boolean check of whether a formula string contains one of the add-in's own functions.
 */
namespace Talbevia.Reports.ExcelInterop.Functions;

public interface IFormulaHelper
{
    bool ContainsTalbeviaFunction(string formula);
}
