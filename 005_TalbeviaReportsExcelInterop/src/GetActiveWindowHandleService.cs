using System;
using System.Windows;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Provides the active window handle for services that need it.
    /// </summary>
    /// <remarks>
    /// The same instance of this service as all other services must be registered 
    /// so that they'll all work with the same handle.
    /// </remarks>
    public class GetActiveWindowHandleService : IGetActiveWindowHandle, ISetActiveWindowHandle
    {
        /// <inheritdoc />
        public IntPtr ActiveWindowHandle { get; set; }
    }    
}
