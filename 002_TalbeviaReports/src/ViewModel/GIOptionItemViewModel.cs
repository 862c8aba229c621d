/*
 * Builds the per-inquiry option item that the option editor loads. The factory copies an option
 * set into a new item and attaches the connection and its name.
 */
using System;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;

namespace Talbevia.Reports.ViewModel
{
    public class GIOptionItemViewModelFactory : IGIOptionItemViewModelFactory
    {
        public IGIOptionItemViewModel Create(IAcumaticaConnection connection, IInquiryOptionSet option)
        {
            // Connection and ConnectionName come from the passed connection, while ConnectionID
            // comes from the option set, so the two are not checked against each other.
            return new GIOptionItemViewModel(option)
            {
                ConnectionName = connection.Name,
                Connection = connection
            };
        }
    }

    class GIOptionItemViewModel: IGIOptionItemViewModel
    {
        public string Name { get; set; }

        public string ConnectionName { get; set; }

        public Guid ConnectionID { get; set; }

        public InquiryRefreshMode RefreshMode { get; set; }

        public bool ShouldLoadEntireInquiryAndFilterLocally { get; set; }

        public string SmartRefreshField { get; set; }

        public string[] KeyFields { get; set; }

        public IAcumaticaConnection Connection { get; set; }

        public bool IsModified { get; set; }

        public GIOptionItemViewModel(IInquiryOptionSet option)
        {
            // Values are copied one by one. KeyFields shares the option's array rather than
            // cloning it, and IsModified starts false.
            Name = option.Name;
            ConnectionID = option.ConnectionID;
            RefreshMode = option.RefreshMode;
            SmartRefreshField = option.SmartRefreshField;
            ShouldLoadEntireInquiryAndFilterLocally = option.ShouldLoadEntireInquiryAndFilterLocally;
            KeyFields = option.KeyFields;
        }
    }
}
