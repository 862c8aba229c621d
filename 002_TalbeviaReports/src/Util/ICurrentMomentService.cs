/*
 * Supplies the current UTC date and time through a replaceable service.
 */
using System;

namespace Talbevia.Reports.Core.Util
{
    public interface ICurrentMomentService
    {
        DateTime GetUtcNow();
    }
}
