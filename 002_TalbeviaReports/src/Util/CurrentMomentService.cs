/*
 * Supplies the current time as a UTC-kind DateTime through ICurrentMomentService.
 */
using System;

namespace Talbevia.Reports.Core.Util
{
    public class CurrentMomentService: ICurrentMomentService
    {
        public DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
