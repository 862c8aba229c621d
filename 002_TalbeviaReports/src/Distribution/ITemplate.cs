/*
 * Generic template over a header type and a detail type, bound to one Worksheet.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.Distribution
{
public interface ITemplate< THeader , TDetail >
{
Worksheet Worksheet { get; }
Task< IEnumerable< TemplateValidationError > > ValidateTemplateAsync( );
Task WriteTemplateAsync( );
TemplateData< THeader , TDetail > ReadData( );
/// <summary>
/// Overload of ReadData that takes detail row indices to restrict which rows are read.
/// </summary>
TemplateData< THeader , TDetail > ReadData( IEnumerable< int > selectedDetailRows );
}
}
