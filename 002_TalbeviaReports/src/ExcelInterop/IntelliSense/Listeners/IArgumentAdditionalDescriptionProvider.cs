using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
    /// <summary>
    /// Adds the best match and other possible values to the tooltip of the argument being typed,
    /// for as long as it is not disposed.
    /// </summary>
    public interface IArgumentAdditionalDescriptionProvider : IDisposable
    {
    }
}
