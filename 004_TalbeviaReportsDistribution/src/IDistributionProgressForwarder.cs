using System;

namespace Talbevia.Reports.Distribution
{
    /// <summary>
    /// Forwards progress to the scheduler until disposed.
    /// </summary>
    public interface IDistributionProgressForwarder : IDisposable
    {
    }
}
