/*
 * Disposable queue of resize jobs for result arrays, each tied to a caller reference, a function
 * name and a cell address.
 */
using System;

using ExcelDna.Integration;

namespace Talbevia.Reports.Functions.ExcelInterop
{
public interface IArrayResizer : IDisposable
{
void QueueResizeJob( object[,] array , ExcelReference caller, string callerFunctionName , string cellAddressR1C1 );
}
}
