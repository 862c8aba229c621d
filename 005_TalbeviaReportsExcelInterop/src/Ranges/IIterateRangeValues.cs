/*
 * Passes each cell value of a Range, typed dynamic, to a handler that returns Continue or Break to
 * steer the iteration.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Ranges;

public interface IIterateRangeValues
{
    void Iterate(Range range, Func<dynamic, IterationNextStep> cellValueHandler);
}

public enum IterationNextStep
{
    Continue,
    Break,
}
