/*
 * Settable option values for each inquiry in the options list: connection, name, connection name
 * and ID, refresh mode, local-filter flag, smart-refresh field, key fields and a modified flag.
 */
using System;
using Autofac.Core;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.Connection;

namespace Talbevia.Reports.Service
{
    public interface IGIOptionItemViewModel
    {
        IAcumaticaConnection Connection { get; set; }
        string Name { get; set; }
        string ConnectionName { get; set; }
        Guid ConnectionID { get; set; }

        InquiryRefreshMode RefreshMode {get; set;}
        bool ShouldLoadEntireInquiryAndFilterLocally { get; set; }
        string SmartRefreshField {get; set;}
        string[] KeyFields {get; set;}
        bool IsModified { get; set; }
    }
}
