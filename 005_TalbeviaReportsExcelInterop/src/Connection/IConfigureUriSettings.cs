/*
 * A single parameterless Configure call that returns nothing, so all its inputs must come from the
 * implementation.
 */
namespace Talbevia.Reports.ExcelInterop.Connection
{
    public interface IConfigureUriSettings
    {
        void Configure();
    }
}
