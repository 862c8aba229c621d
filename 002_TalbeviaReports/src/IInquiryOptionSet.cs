/*
 * Settings for one inquiry: key, name, refresh mode, smart-refresh field, key fields, owning
 * connection, and whether to load everything and filter locally.
 */
using Microsoft.Office.Interop.Excel;
using System;
using Talbevia.Reports.Cache;

namespace Talbevia.Reports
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
