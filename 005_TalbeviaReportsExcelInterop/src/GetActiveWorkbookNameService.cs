namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Provides the active workbook name for services that need it.
    /// </summary>
    /// <remarks>
    /// The same instance of this service as all other services must be registered 
    /// so that they'll all work with the same workbook name.
    /// </remarks>
    public class GetActiveWorkbookNameService : IGetActiveWorkbookName, ISetActiveWorkbookName
    {
        /// <inheritdoc />
        public string ActiveWorkbookName { get; set; }
    }
}
