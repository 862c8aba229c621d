using System;

namespace Talbevia.Reports.Util
{
    public class CurrentMomentService: ICurrentMomentService
    {
        public DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
