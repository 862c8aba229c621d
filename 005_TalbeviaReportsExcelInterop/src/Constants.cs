using System;

namespace Talbevia.Reports.ExcelInterop {

  public static class Constants {
    public const string TalbeviaBlueprintSourceWorksheet = "TalbeviaBlueprintSourceWorksheet";

    public const string TalbeviaWorkbookId = "TalbeviaWorkbookId";

    /// <summary>
    /// This is the interval between primary status bar updates.
    /// </summary>
    public static readonly TimeSpan StatusBarUpdateFrequency =
      TimeSpan.FromSeconds(3);
    
    /// <summary>
    /// Enough to give notifications a fluid look while not
    /// bombarding Excel with status bar updates to the degree
    /// where noticeable performance fluctuations are observed.
    /// </summary>
    public static readonly TimeSpan SecondaryProgressUpdateFrequency =
      TimeSpan.FromMilliseconds(30);
    
    /// <summary>
    /// The period used to poll whether the Excel calculation
    /// service is performing calculations. Very fast selects
    /// the visual experience, while not being so fast as to
    /// be the cause of performance overheads.
    /// </summary>
    public static readonly TimeSpan ExcelCalculationStatePollingInterval =
      TimeSpan.FromMilliseconds(500);
  }
}
