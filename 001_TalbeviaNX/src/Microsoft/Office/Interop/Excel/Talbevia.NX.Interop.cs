/*
 * Declares part of Excel's COM object model as managed interfaces and enums, so workbooks,
 * worksheets, ranges, tables and defined names can be driven from .NET. Each interface pairs the
 * GUID of an Excel interface with DispIds for the members it declares. MarshalAs maps object to
 * VARIANT, string to BSTR and interface returns to COM interface pointers. Callers start from a
 * _Workbook (names, application, save and close) or a _Worksheet (range indexer and UsedRange).
 * From a Range they reach the Font, Interior and Borders objects that hold formatting, while the
 * enums carry Excel's fixed integer codes.
 */
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    /// <summary>
    /// COM type: the GUID names Excel's Borders interface, so it must stay exactly as written.
    /// Calls go through IDispatch by DispId, so only the members declared here can be called.
    /// </summary>
    [
        ComImport(),
        Guid("00020855-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    public partial interface Borders : IEnumerable
    {
        /// <summary>
        /// Excel encodes a colour as one integer, red + green*256 + blue*65536, so pure red is 255
        /// and pure blue is 16711680; set here, it applies to the whole collection at once.
        /// </summary>
        [DispId(99)]
        object Color
        {
            // The value comes back as a boxed VARIANT, so check its runtime type before casting it
            // to a number.
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(99)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(99)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Takes an XlLineStyle boxed as object: xlContinuous (1) draws a solid line, and
        /// xlLineStyleNone (-4142) removes the lines rather than drawing invisible ones.
        /// </summary>
        [DispId(119)]
        object LineStyle
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(119)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(119)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [
        ComImport(),
        Guid("0002084D-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    public partial interface Font
    {
        /// <summary>
        /// Typed as a VARIANT rather than bool, so reads return object and need a type check before
        /// casting, while writes take a boxed bool.
        /// </summary>
        [DispId(96)]
        object Bold
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(96)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(96)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Uses the same red + green*256 + blue*65536 integer as Borders.Color; DispIds are scoped
        /// per interface, so 99 meaning Color here and in Interior is no clash.
        /// </summary>
        [DispId(99)]
        object Color
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(99)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(99)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Font family name sent as a VARIANT string; DispId 110 also names Name on _Workbook and
        /// _Worksheet, which works because each interface has its own DispId table.
        /// </summary>
        [DispId(110)]
        object Name
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(110)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(110)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Point size held as a VARIANT, so a fractional size such as 10.5 can be written as a
        /// boxed double.
        /// </summary>
        [DispId(104)]
        object Size
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(104)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(104)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [
        ComImport(),
        Guid("00020870-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    public partial interface Interior
    {
        /// <summary>
        /// Cell fill colour, with the same encoding as Font.Color; for example, yellow is 255 +
        /// 255*256 = 65535.
        /// </summary>
        [DispId(99)]
        object Color
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(99)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(99)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    [
        ComImport(),
        Guid("00024471-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        DefaultMember("_Default")
    ]
    public partial interface ListObject
    {
        /// <summary>
        /// DispId 0 is COM's default-value slot, and DefaultMember ties it to this property, which
        /// yields the table's name as a BSTR.
        /// </summary>
        [DispId(0)]
        string _Default
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Read-only; the returned Range covers the table's header cells and can be formatted
        /// through its Font, Interior and Borders.
        /// </summary>
        [DispId(2313)]
        Range HeaderRowRange
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2313)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Typed object so either a style name string or a style object can be assigned.
        /// </summary>
        [DispId(1504)]
        object TableStyle
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1504)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1504)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    [
        ComImport(),
        Guid("000208B9-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        DefaultMember("_Default")
    ]
    public partial interface Name
    {
        /// <summary>
        /// Default member at DispId 0, mirrored by the DefaultMember attribute, and read-only here.
        /// </summary>
        [DispId(0)]
        string _Default
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Free-text note kept with the defined name, marshalled as BSTR in both directions.
        /// </summary>
        [DispId(910)]
        string Comment
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(910)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(910)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System.Collections;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    /// <summary>
    /// The IEnumerable base lets foreach walk the defined names, because the runtime maps
    /// GetEnumerator onto COM's standard enumerator member.
    /// </summary>
    [
        ComImport(),
        Guid("000208B8-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
        DefaultMember("_Default")
    ]
    public interface Names : IEnumerable
    {
        /// <summary>
        /// Every argument is an optional VARIANT, so callers usually pass only Name and RefersTo,
        /// for example "Total" and "=Sheet1!$A$1", and omitted arguments reach Excel as missing
        /// values so its defaults apply.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(181)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Name Add([In, Optional, MarshalAs(UnmanagedType.Struct)] object Name, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RefersTo, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Visible, [In, Optional, MarshalAs(UnmanagedType.Struct)] object MacroType, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ShortcutKey, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Category, [In, Optional, MarshalAs(UnmanagedType.Struct)] object NameLocal, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RefersToLocal, [In, Optional, MarshalAs(UnmanagedType.Struct)] object CategoryLocal, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RefersToR1C1, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RefersToR1C1Local);

        /// <summary>
        /// Item lookup at DispId 0: Index may be a position or a name, IndexLocal a name in the
        /// user's language, and RefersTo a reference to search by; normally just one of them is
        /// given.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Name _Default([In, Optional, MarshalAs(UnmanagedType.Struct)] object Index, [In, Optional, MarshalAs(UnmanagedType.Struct)] object IndexLocal, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RefersTo);
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System.Collections;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    [
        ComImport(),
        Guid("00020846-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    public partial interface Range : IEnumerable
    {
        /// <summary>
        /// C# indexer over Excel's Address property, named Address in metadata by IndexerName;
        /// range[true, true] gives absolute text such as "$A$1", while range[false, false] gives
        /// "A1".
        /// </summary>
        [IndexerName("Address"), DispId(236)]
        string this[
                    [In, Optional, MarshalAs(UnmanagedType.Struct)] object RowAbsolute,
                    [In, Optional, MarshalAs(UnmanagedType.Struct)] object ColumnAbsolute,
                    [In, Optional, DefaultParameterValue(XlReferenceStyle.xlA1)] XlReferenceStyle ReferenceStyle,
                    [In, Optional, MarshalAs(UnmanagedType.Struct)] object External,
                    [In, Optional, MarshalAs(UnmanagedType.Struct)] object RelativeTo] 
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(236)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// For a multi-block range, each block is a separate Range in Areas, and a single
        /// contiguous block has exactly one area.
        /// </summary>
        [DispId(568)]
        Areas Areas { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(568)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Collection covering the range's borders, so setting its LineStyle or Color formats them
        /// all in one call.
        /// </summary>
        [DispId(435)]
        Borders Borders { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(435)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// EntireColumn (0xf6) and EntireRow (0xf7) both return Range and differ by one in DispId,
        /// so swapping the numbers would compile yet silently act on the other axis.
        /// </summary>
        [DispId(0xf6)]
        Range EntireColumn { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0xf6)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(0xf7)]
        Range EntireRow { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0xf7)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Gives the Font whose Bold, Color, Name and Size are the VARIANT properties declared
        /// above.
        /// </summary>
        [DispId(146)]
        Font Font { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(146)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Gives the Interior whose Color sets the cells' fill colour.
        /// </summary>
        [DispId(0x81)]
        Interior Interior { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x81)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Narrows the range to cells of one XlCellType; Value refines Constants or Formulas
        /// results and may be omitted. Excel raises an error, surfaced as COMException, when no
        /// cell matches, so callers must handle that case.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x19a)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Range SpecialCells([In] XlCellType Type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Value);
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members reach Excel as plain integers, so none may be renumbered.
    /// </summary>
    public enum XlCellType
    {
        /// <summary>
        /// Declaration order does not follow value order (4 comes before 2), so nothing may rely on
        /// these members being ordered or contiguous.
        /// </summary>
        xlCellTypeBlanks = 4,
        xlCellTypeConstants = 2,
        xlCellTypeFormulas = -4123,
        xlCellTypeLastCell = 11,
        xlCellTypeComments = -4144,
        /// <summary>
        /// Used with SpecialCells to keep only cells not hidden by filtering or by hiding rows and
        /// columns.
        /// </summary>
        xlCellTypeVisible = 12,
        xlCellTypeAllFormatConditions = -4172,
        xlCellTypeSameFormatConditions = -4173,
        xlCellTypeAllValidation = -4174,
        xlCellTypeSameValidation = -4175
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Assigned to Borders.LineStyle, whose object type means the enum is boxed and sent as its
    /// integer code.
    /// </summary>
    public enum XlLineStyle
    {
        xlContinuous = 1,
        xlDash = -4115,
        xlDashDot = 4,
        xlDashDotDot = 5,
        xlDot = -4118,
        xlDouble = -4119,
        xlSlantDashDot = 13,
        xlLineStyleNone = -4142
    }
}
// XlReferenceStyle (xlA1, the default ReferenceStyle of Range.Address above) is declared once, in
// 002_TalbeviaReports/src/Microsoft/Office/Interop/Excel/Excel.cs.
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Window states sent to Excel as these negative integer codes, so the values must stay as
    /// written.
    /// </summary>
    public enum XlWindowState
    {
        xlMaximized = -4137,
        xlMinimized = -4140,
        xlNormal = -4143
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    [
        ComImport(),
        Guid("000208DA-0000-0000-C000-000000000046")
    ]
    public partial interface _Workbook
    {
        /// <summary>
        /// Back-reference to the Excel application that owns this workbook.
        /// </summary>
        [DispId(148)]
        Application Application { [MethodImpl(MethodImplOptions.InternalCall), DispId(148)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// LCIDConversion(3) makes the runtime append the locale id after the three declared
        /// arguments; passing SaveChanges as false closes without saving.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(3), DispId(0x115)]
        void Close([In, Optional, MarshalAs(UnmanagedType.Struct)] object SaveChanges, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Filename, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);

        /// <summary>
        /// Full path plus file name, whereas Name below is the file name alone; LCIDConversion(0)
        /// passes the locale id as the getter's only argument.
        /// </summary>
        [DispId(0x121)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall), LCIDConversion(0), DispId(0x121)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(110)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Workbook-level defined names; the returned collection is where Add and lookup by name
        /// start.
        /// </summary>
        [DispId(442)]
        Names Names { [MethodImpl(MethodImplOptions.InternalCall), DispId(442)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Writes a copy to Filename while the open workbook keeps its own path; LCIDConversion(1)
        /// places the locale id after Filename.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xaf), LCIDConversion(1)]
        void SaveCopyAs([In, Optional, MarshalAs(UnmanagedType.Struct)] object Filename);
    }
}
namespace Microsoft.Office.Interop.Excel{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Reflection;

    [
        ComImport(),
        Guid("000208D8-0000-0000-C000-000000000046")
    ]
    public partial interface _Worksheet
    {
        /// <summary>
        /// Settable sheet tab name; it shares DispId 110 with _Workbook.Name because both
        /// interfaces number Name the same way.
        /// </summary>
        [DispId(110)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(110)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(110)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// C# indexer for Excel's Range property: sheet["A1:C3"] passes an address in Cell1 alone,
        /// while sheet[cellA, cellB] spans the rectangle between two corner cells.
        /// </summary>
        [IndexerName("Range"), DispId(0xc5)]
        Range this[[In, MarshalAs(UnmanagedType.Struct)] object Cell1, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Cell2] { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc5)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Smallest block covering every cell Excel counts as used, which can include cells that
        /// were formatted and are now empty; LCIDConversion(0) passes the locale id as the only
        /// argument.
        /// </summary>
        [DispId(0x19c)]
        Range UsedRange { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19c), LCIDConversion(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
