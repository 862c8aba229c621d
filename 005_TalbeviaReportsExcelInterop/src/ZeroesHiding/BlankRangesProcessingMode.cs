namespace Talbevia.Reports.ExcelInterop.ZeroesHiding
{
   /// <summary>
   /// Controls how zero-only rows/columns are hidden by the hide zero rows/columns service.
   /// </summary>
   public enum BlankRangesProcessingMode
   {
      /// <summary>
      /// No rows or columns will be hidden by the service.
      /// </summary>
      KeepAllBlanks = 0,

      /// <summary>
      /// Consecutive zero-only rows and columns will be treated as a single range, and an upper+lower boundary will be preserved.
      /// </summary>
      HideConsecutiveBlanks = 1,

      /// <summary>
      /// All zero-only rows and columns will be hidden.
      /// </summary>
      HideAllBlanks = 2
   }
}
