/*
 * Context handed to a computation: the Excel-DNA caller reference, the calling function name, the
 * R1C1 cell address, the workbook name, the connection and the workbook options.
 */
using ExcelDna.Integration;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.Functions.Common
{
public interface IFunctionComputationContext
{
ExcelReference ExcelReference { get; }
string CallerFunctionName { get; }
string CellAddressR1C1 { get; }
string WorkbookName { get; }
AcumaticaConnection Connection { get; }
WorkbookOptions WorkbookOptions { get; }
}
}
