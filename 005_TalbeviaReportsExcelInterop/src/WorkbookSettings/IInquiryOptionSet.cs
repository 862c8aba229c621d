/*
 * Settings for one inquiry: key, name, refresh mode with its smart-refresh field, key fields,
 * connection ID, and whether to load the whole inquiry and filter it locally.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
   public interface IInquiryOptionSet
   {
      string Key { get; }
      string Name { get; }
      InquiryRefreshMode RefreshMode { get; }
      string SmartRefreshField { get; }
      string[] KeyFields { get; }
      Guid ConnectionID { get; }
      bool ShouldLoadEntireInquiryAndFilterLocally { get; }
   }
}
