using System;
using System.Runtime.Serialization;
using Talbevia.Reports.Core.Properties;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Thrown when Excel opens nothing, most likely because a workbook of the same name is already open.
    /// </summary>
    [Serializable]
    public class WorkbookWithSameNameAlreadyOpenException : TalbeviaException
    {
        public WorkbookWithSameNameAlreadyOpenException()
            : base(Resources.SameNameLikelyOpenCloseAndTryAgain)
        {
        }

        protected WorkbookWithSameNameAlreadyOpenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
