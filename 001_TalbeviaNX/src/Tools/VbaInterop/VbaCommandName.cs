namespace Talbevia.NX.Tools.VbaInterop
{
    /// <summary>
    /// One member per command of the Vba object. On the socket each travels as its camel-case
    /// name; VBA passes one as the operation of an operation-complete callback.
    /// </summary>
    public enum VbaCommandName
    {
        HideZeroRows,
        HideZeroColumns,
        AddToAutoHideUnhideRows,
        AddToAutoHideUnhideColumns,
        ProcessAllAutoHideRanges,
        ForgetAutoHideRangesOnWorksheet,
        UnhideAll,
        Refresh,
        RefreshFull,
        ActiveFunctionsCount,
        CopyWorkbookWithoutFormulas,
        WritebackCurrentWorksheet,
        WritebackWorksheet,
        RunDistributionList,
        AddRefreshCompleteCallback,
        RemoveRefreshCompleteCallback,
        AddOperationCompleteCallback,
        RemoveOperationCompleteCallback
    }
}
