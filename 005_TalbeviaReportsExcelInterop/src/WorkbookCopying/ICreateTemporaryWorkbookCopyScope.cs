/*
 * Asynchronously disposable scope that holds the path of a temporary workbook copy to be deleted.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.WorkbookCopying
{
   public interface ICreateTemporaryWorkbookCopyScope : IAsyncDisposable
   {
      string FileToDeletePath { get; }
   }
}
