using System.Threading.Tasks;
using Talbevia.Reports.Service;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.WorkbookSettings;
using Talbevia.Reports.ExcelInterop.WorkbookSettings.Options;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// The workbook's options for an inquiry of a connection. An inquiry the workbook has no
    /// options for yet gets them as the connection's metadata describes it: its name as the
    /// metadata spells it, a full refresh, and its declared key fields.
    /// </summary>
    public class GetInquiryOptionService : IGetInquiryOption
    {
        private readonly IGetWorkbookOptions _getWorkbookOptions;
        private readonly IConnectionScopeResolver _connectionScopeResolver;

        public GetInquiryOptionService(IGetWorkbookOptions getWorkbookOptions, IConnectionScopeResolver connectionScopeResolver)
        {
            _getWorkbookOptions = getWorkbookOptions;
            _connectionScopeResolver = connectionScopeResolver;
        }

        public async Task<IInquiryOptionSet> GetOrAddAsync(IAcumaticaConnection connection, string workbookName, string giName)
        {
            var giOptions = _getWorkbookOptions.GetWorkbookOptions(workbookName).GIOptions;
            if (giOptions.TryGetValue(GIOption.GetKey(connection.ID, giName), out var existingOption))
                return existingOption;

            var entityPropsOperations = _connectionScopeResolver.Resolve<IEntityPropsOperations>(connection);
            var newOption = new GIOption
            {
                ConnectionID = connection.ID,
                Name = await entityPropsOperations.GetProperCaseNameAsync(giName),
                RefreshMode = InquiryRefreshMode.FullRefresh,
                KeyFields = await entityPropsOperations.GetDeclaredKeyFieldsAsync(giName),
            };

            // Another caller may have added the inquiry meanwhile; the option added first is kept.
            return giOptions.GetOrAdd(newOption.Key, newOption);
        }
    }
}
