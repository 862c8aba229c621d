namespace Talbevia.Reports.ExcelInterop
{
    public interface INotifyRefreshCompleted
    {
        /// <summary>
        /// Tells that a refresh has finished and the workbook is calculated.
        /// </summary>
        void NotifyRefreshCompleted();
    }
}
