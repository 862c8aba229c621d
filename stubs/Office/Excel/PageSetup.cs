// Stand-in for the Office interop declarations (not served): members the add-in calls.
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public interface PageSetup
    {
        dynamic Zoom { get; set; }

        dynamic FitToPagesWide { get; set; }

        dynamic FitToPagesTall { get; set; }
    }

    public interface Shapes
    {
        Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height);
    }

    public interface Shape
    {
    }

    public enum XlFixedFormatType
    {
        xlTypePDF = 0,
        xlTypeXPS = 1
    }

    public enum XlFixedFormatQuality
    {
        xlQualityStandard = 0,
        xlQualityMinimum = 1
    }

    public partial interface _Worksheet
    {
        PageSetup PageSetup { get; }

        Shapes Shapes { get; }

        void ExportAsFixedFormat(XlFixedFormatType Type, [Optional] object Filename, [Optional] object Quality, [Optional] object IncludeDocProperties, [Optional] object IgnorePrintAreas, [Optional] object From, [Optional] object To, [Optional] object OpenAfterPublish, [Optional] object FixedFormatExtClassPtr);
    }

    public partial interface _Workbook
    {
        PublishObjects PublishObjects { get; }

        CustomXMLParts CustomXMLParts { get; }

        void Save();
    }

    public partial interface Range
    {
        dynamic Left { get; }

        dynamic Top { get; }

        dynamic WrapText { get; set; }
    }
}
