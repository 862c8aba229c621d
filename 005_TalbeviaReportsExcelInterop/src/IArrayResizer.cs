/*
 * Disposable queue of resize jobs; each job carries the result array, the ExcelDna caller
 * reference, the function name and the R1C1 cell address.
 */
using System;
using ExcelDna.Integration;

namespace Talbevia.Reports.ExcelInterop;

public interface IArrayResizer : IDisposable
{
    void QueueResizeJob(
        object[,] array, 
        ExcelReference caller, 
        string callerFunctionName, 
        string cellAddressR1C1);
}
