/*
 * Contract that returns an Excel version as a string.
 */
namespace Talbevia.Reports.ExcelInterop.Versioning
{
   public interface IGetExcelVersion
   {
      string GetVersion();
   }
}
