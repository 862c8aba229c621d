// Stand-in for the Office interop declarations (not served): members the add-in calls.
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

/// <summary>
/// Excel's properties with parameters (worksheet.Range["A1"], range.Address[...]) compile from a
/// real interop assembly, but C# source can only declare them as indexers renamed with
/// IndexerName, which callers cannot reach by that name. These C# 14 extension properties give
/// callers the property name back; each returns a view whose indexer passes straight on to the
/// declared indexer, so the call reaches the same interop member. The class sits in the global
/// namespace so that files naming the types only through an alias (Excel.Range) see it too.
/// </summary>
public static class ExcelIndexedProperties
{
    extension(_Worksheet worksheet)
    {
        /// <summary>worksheet.Range[Cell1, Cell2], declared in 001's _Worksheet.</summary>
        public WorksheetRangeProperty Range => new WorksheetRangeProperty(worksheet);
    }

    extension(_Application application)
    {
        /// <summary>application.Range[Cell1, Cell2], declared in _Application.</summary>
        public ApplicationRangeProperty Range => new ApplicationRangeProperty(application);
    }

    extension(Microsoft.Office.Interop.Excel.Range range)
    {
        /// <summary>range.Address[...], declared in 001's Range.</summary>
        public RangeAddressProperty Address => new RangeAddressProperty(range);

        /// <summary>range.Offset[RowOffset, ColumnOffset], declared as get_Offset.</summary>
        public RangeOffsetProperty Offset => new RangeOffsetProperty(range);
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public readonly struct WorksheetRangeProperty
    {
        private readonly _Worksheet _worksheet;

        public WorksheetRangeProperty(_Worksheet worksheet) => _worksheet = worksheet;

        public Range this[object Cell1, [Optional] object Cell2] => _worksheet[Cell1, Cell2];
    }

    public readonly struct ApplicationRangeProperty
    {
        private readonly _Application _application;

        public ApplicationRangeProperty(_Application application) => _application = application;

        public Range this[object Cell1, [Optional] object Cell2] => _application[Cell1, Cell2];
    }

    public readonly struct RangeAddressProperty
    {
        private readonly Range _range;

        public RangeAddressProperty(Range range) => _range = range;

        public string this[[Optional] object RowAbsolute, [Optional] object ColumnAbsolute, [Optional, DefaultParameterValue(XlReferenceStyle.xlA1)] XlReferenceStyle ReferenceStyle, [Optional] object External, [Optional] object RelativeTo]
            => _range[RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo];

        /// <summary>range.Address with no arguments: the absolute A1 address.</summary>
        public static implicit operator string(RangeAddressProperty address)
            => address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
    }

    public readonly struct RangeOffsetProperty
    {
        private readonly Range _range;

        public RangeOffsetProperty(Range range) => _range = range;

        public Range this[[Optional] object RowOffset, [Optional] object ColumnOffset] => _range.get_Offset(RowOffset, ColumnOffset);
    }
}
