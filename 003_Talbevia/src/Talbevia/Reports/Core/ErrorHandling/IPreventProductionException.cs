using System;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Runs side work (analytics, window cosmetics, ...) whose failure must never break the feature
    /// that triggered it.
    /// </summary>
    public interface IPreventProductionException
    {
        /// <summary>
        /// Runs the action; an exception it throws is recorded and does not reach the caller.
        /// </summary>
        void Wrap(Action action);
    }
}
