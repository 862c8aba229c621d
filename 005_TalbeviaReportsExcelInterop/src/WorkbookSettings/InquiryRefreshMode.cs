namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
   /// <summary>
   /// The stored numbers must stay as they are so VB6 reports read the same values.
   /// </summary>
   public enum InquiryRefreshMode  //Must align with VB6 reports for compatibility!
   {
      FullRefresh = 0,
      SmartRefresh = 1
   }
}
