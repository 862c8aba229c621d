namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   /// <summary>
   /// Controls whether big chunks of data allowed to run two consecutive autohide iterations on the same data.
   /// </summary>
   public enum HideZeroRangesSameRangeRepeatedProcessingMode
   {
      /// <summary>
      /// Ranges that have been processed in consecutive autohide iterations will be allowed to skip hide/unhide logic of rows and columns.
      /// This is always safe if the only changes to the spreadsheet are autohide-induced. 
      /// This is mostly useful in the RefreshWorksheet hooks, to avoid double-unhide the data that the user has just manually clicked.
      /// </summary>
      Forbid = 0,

      /// <summary>
      /// Ranges that have been processed in consecutive autohide iterations will NOT be allowed to skip hide/unhide logic of rows and columns,
      /// even if the ranges are exactly the same. 
      /// This is only useful in edge cases involving changing external hide configurations to serve before being able to re-hide/unhide.
      /// </summary>
      Allow = 1
   }
}
