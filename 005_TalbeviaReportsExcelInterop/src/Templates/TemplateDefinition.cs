/*
 * Immutable pair of a template's title and name, compared by value.
 */
namespace Talbevia.Reports.ExcelInterop.Templates
{
    public record TemplateDefinition(string Title, string Name)
    {
    }
}
