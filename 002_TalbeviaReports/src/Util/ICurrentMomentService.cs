using System;

namespace Talbevia.Reports.Util
{
    public interface ICurrentMomentService
    {
        /// <summary>
        /// Returning UTC time through an interface lets tests supply a fixed time.
        /// </summary>
        DateTime GetUtcNow();
    }
}
