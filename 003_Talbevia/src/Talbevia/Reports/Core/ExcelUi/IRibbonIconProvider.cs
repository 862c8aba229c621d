using System.Drawing;

namespace Talbevia.Reports.Core.ExcelUi
{
    public interface IRibbonIconProvider
    {
        /// <summary>
        /// The icon for a ribbon control, or null when there is none.
        /// </summary>
        Bitmap GetIcon(string controlId);
    }
}
