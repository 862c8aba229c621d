/*
 * Contract for a template bound to an Excel worksheet and generic over header and detail types. It
 * has a title and a name, validates the selected detail rows asynchronously into a list of errors,
 * writes itself, and reads its contents back as TemplateData.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Templates
{
   public interface ITemplate<THeader, TDetail>
   {   
      string Title { get; }
      string TemplateName { get; }
      Worksheet Worksheet { get; }
      Task<IReadOnlyCollection<TemplateValidationError>> ValidateTemplateAsync(IReadOnlyCollection<int> selectedDetailRows, CancellationToken token = default);
      Task WriteTemplateAsync();
      TemplateData<THeader, TDetail> ReadData(IReadOnlyCollection<int> selectedDetailRows = null);
   }
}
