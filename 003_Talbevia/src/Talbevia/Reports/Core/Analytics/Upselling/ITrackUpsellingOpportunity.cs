using System;

namespace Talbevia.Reports.Core.Analytics.Upselling
{
    public interface ITrackUpsellingOpportunity
    {
        /// <summary>
        /// Sends an upselling event when the error, or one of its inner errors, is a request for
        /// a module the licence does not cover; does nothing for any other error.
        /// </summary>
        void TrackIfNeeded(Exception exception);
    }
}
