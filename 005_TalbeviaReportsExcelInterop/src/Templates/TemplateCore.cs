/*
 * A template whose title and name come from a TemplateDefinition. The worksheet is passed as
 * object and cast to an Excel Worksheet before it reaches the base, so any other type fails with
 * InvalidCastException.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Office.Interop.Excel;

namespace Talbevia.Reports.ExcelInterop.Templates
{
    [ExcludeFromCodeCoverage]
    public class TemplateCore<THeader, TDetail> : Template<THeader, TDetail>
        where THeader : TemplateRow, new()
        where TDetail : TemplateRow, new()
    {
        public TemplateCore(object worksheet, TemplateDefinition definition)
            : base((Worksheet)worksheet)
        {
            Title = definition.Title;
            TemplateName = definition.Name;
        }

        public override string Title { get; }

        public override string TemplateName { get; }
    }
}
