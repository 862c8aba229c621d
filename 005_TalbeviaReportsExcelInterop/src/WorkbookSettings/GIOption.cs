/*
 * Stores one inquiry's refresh settings, identified by a lowercase key built from its connection
 * ID and inquiry name.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.WorkbookSettings
{
    public record GIOption : IInquiryOptionSet
    {
        /// <summary>
        /// Joins the ID and name with a hyphen and lowercases the whole result, so "Orders" and
        /// "orders" on one connection give the same key.
        /// </summary>
        public static string GetKey(Guid connectionID, string giName)
        {
            return $"{connectionID}-{giName}".ToLowerInvariant();
        }

        /// <summary>
        /// Throws if Name is null, because Name is lowercased before GetKey is called.
        /// </summary>
        public string Key => GetKey(ConnectionID, Name.ToLowerInvariant());
        
        /// <summary>
        /// Inquiry name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Refresh mode
        /// </summary>
        public InquiryRefreshMode RefreshMode { get; set; }
        /// <summary>
        /// Smart refresh field
        /// </summary>
        public string SmartRefreshField { get; set; }

        public string[] KeyFields { get; set; }

        /// <summary>
        /// Connection ID
        /// </summary>
        public Guid ConnectionID { get; set; }

        public bool ShouldLoadEntireInquiryAndFilterLocally { get; set; }
    }
}
