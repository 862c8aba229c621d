/*
 * Groups workbook-wide refresh and formatting flags with a thread-safe map of GIOption entries
 * keyed by string.
 */
using System.Collections.Concurrent;


using Talbevia.Reports.Api.SavedOptions;



namespace Talbevia.Reports

{
    public class WorkbookOptions

    {

        public bool IgnoreNoMatchRange { get; set; }

        public bool RefreshDataOnOpen { get; set; }

        public bool RefreshExternalDataOnRefresh { get; set; }

        public BalanceSign AccountBalanceSign { get; set; }

        public bool ShouldUseFastButUnreliableRemoveAllFormulasAlgorithm { get; set; }



        /// <summary>
        /// The property has only a getter, so callers can add or remove entries but cannot replace
        /// the dictionary itself.
        /// </summary>
        public ConcurrentDictionary<string, GIOption> GIOptions { get; } = new ConcurrentDictionary<string, GIOption>();

    }

}
