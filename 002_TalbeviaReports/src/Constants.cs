using System;
using System.Collections.Generic;

namespace Talbevia.Reports {
    public class Constants {
        public Constants() {
        }

        /// <summary>
        /// The inquiry name to use when retrieving customization project version via API
        /// </summary>
        public static readonly string CustomizationProjectVersionInquiryName = "TalbeviaReportsPro-TalbeviaCustomizationProjectVersion";

        public static readonly string CustomizationProjectSupportUri = "https://support.reports.example/hc/articles/360042490371";

        /// <summary>
        /// URI to the latest available product version information - endpoint web path is a dedicated secure access that knows how to serve it.
        /// </summary>
        public static readonly string LatestAvailableCustomizationProjectVersionInfoUri = "https://updates.reports.example/updates/TalbeviaConnectedAppConfig.version";

        /// <summary>
        /// How often the status bars are updated when new percentage calculation results are available.
        /// </summary>
        public static readonly TimeSpan StatusBarUpdateFrequency = TimeSpan.FromSeconds(3);
        
        /// <summary>
        /// The minimum amount of time allowed between two subsequent repaints (status bar refreshes) of the secondary
        /// progress overall report bar (as opposed to secondary progress in data selector dialog).
        /// </summary>
        public static readonly TimeSpan SecondaryProgressUpdateFrequency = TimeSpan.FromMilliseconds(30);

        /// <summary>
        /// Gets how often is the OData V3 retriever in Acumatica allowed to download new set of metadata.
        /// </summary>
        public static readonly TimeSpan OdataV3MetadataCacheInvalidationFrequency = TimeSpan.FromSeconds(30);
        
        /// <summary>
        /// Unlike the V3 value, which limits how often metadata may be downloaded, this is a period
        /// between background refreshes.
        /// </summary>
        public static readonly TimeSpan OdataV4MetadataBackgroundRefreshFrequency = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Gets the list of exception types that are completely omitted from messages displayed to the user.
        /// </summary>
        public static readonly Type[] DefaultExceptionTypesCompletelyOmittedFromUserMessages = new Type[]{ typeof(OperationCanceledException), typeof(ObjectDisposedException) };

        /// <summary>
        /// Resolution failures are dropped from the message but their inner exceptions are still
        /// shown, since the inner one carries the actual cause.
        /// </summary>
        public static readonly Type[] DefaultExceptionTypesOmittedFromUserMessagesButDisplayingInnerExceptions = new Type[]{ typeof(Autofac.Core.DependencyResolutionException)};
        
        /// <summary>
        /// Gets the amount of time to wait after:
        ///     1) 1st failure
        ///     2) 2nd failure
        ///     3) 3rd failure
        ///     4) 4th failure
        ///     5) 5th failure
        /// end before sending next request respectively. If there was an 6th failure, the
        /// exception would be returned to the user. If there are multiple threads sending
        /// requests, the system will wait till the last time slot expires independently for all threads.
        /// This implements an "exponential backoff" retry strategy. 
        /// </summary>
        public static readonly IEnumerable<TimeSpan> WebRequestRetryIntervals = new[]
        {
            TimeSpan.FromSeconds(1),
            TimeSpan.FromSeconds(1),
            TimeSpan.FromSeconds(1),            
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(4)
        };


        /// <summary>
        /// Maximum URL length allowed by an IIS server. If the x-odata URL expand is too
        /// long, the retriever could log-off user from an active session. This value is set
        /// just to make sure this won't happen. Even if user sends a shorter string, the data won't
        /// be truncated during periods when the Acumatica site is under a heavy load.
        /// This also limits the amount of complexity to which a single drilldown row can reach.
        /// </summary>
        public static int DefaultIISMaximumQueryStringLimit = 2048;
    }
}
