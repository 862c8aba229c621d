/*
 * Checks whether the formula text of a range contains a given function name, and returns a bool.
 */
namespace Talbevia.Reports.ExcelInterop.Functions
{
    public interface IDoesContainFunctionService
    {
        bool DoesContainFunction(
            string rangeFormula, 
            string functionName);
    }
}
