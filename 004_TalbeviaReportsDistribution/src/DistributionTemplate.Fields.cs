using System.Collections.Generic;
using Talbevia.Reports.Core.Filesystem;
using Talbevia.Reports.ExcelInterop;

namespace Talbevia.Reports.Distribution
{
    public partial class DistributionTemplate
    {
        private readonly IIsWebDavOrSharePointPath _isWebDavOrSharePointPath;
        private readonly IParseWorksheetSelection _parseWorksheetSelection;
        private readonly IFindNamedRange _findNamedRange;
        private readonly IDoesFileExist _doesFileExist;
        private readonly IReadOnlyCollection<int> _selectedRows;

        /// <summary>
        /// Taken from the list's header during validation; false until the template is validated.
        /// </summary>
        public bool ShouldRefreshWorkbook { get; private set; }
    }
}
