namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
}
