namespace Talbevia.Reports.ExcelInterop.Templates;

public interface IIsSheetForTemplateType
{
    /// <summary>
    /// The <paramref name="sheet"/> can be of any type, we need Worksheet and ChartSheet
    /// </summary>
    bool IsSheetForTemplateType(dynamic sheet, string type);
}
