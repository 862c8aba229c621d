/*
 * Holds refresh settings for one named inquiry on one connection, and derives a lowercase lookup
 * key from the connection ID and name.
 */
using Talbevia.Reports.Cache;

using System;



namespace Talbevia.Reports

{

    public class GIOption : IInquiryOptionSet

    {

        /// <summary>
        /// The key is "{guid}-{name}" lowercased, so names that differ only by case give the same
        /// key.
        /// </summary>
        public static string GetKey(Guid connectionID, string giName) => $"{connectionID}-{giName}".ToLowerInvariant();

        public string Key => GetKey(ConnectionID, Name.ToLowerInvariant());

        public string Name { get; set; }

        public InquiryRefreshMode RefreshMode { get; set; }



        public string SmartRefreshField { get; set; }

        public string[] KeyFields { get; set; }

        public Guid ConnectionID { get; set; }

        public bool ShouldLoadEntireInquiryAndFilterLocally { get; set; }

        public GIOption()

        {

        }

    }

}
