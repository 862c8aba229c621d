/*
 * Pairs one header with its detail rows; the list reference is stored as given, not copied.
 */
using System.Collections.Generic;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    public class TemplateData<THeader, TDetail>
    {
        public TemplateData(
            THeader header,
            List<TDetail> detail)
        {
            Detail = detail;
            Header = header;
        }

        public THeader Header { get; private set; }

        public List<TDetail> Detail { get; private set; }
    }
}
