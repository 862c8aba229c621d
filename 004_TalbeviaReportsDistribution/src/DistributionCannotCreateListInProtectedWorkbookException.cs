/*
 * Serializable exception with no arguments whose message is the
 * DistributionCannotCreateListInProtectedWorkbook resource text, so it never names the workbook
 * involved.
 */
namespace Talbevia.Reports.Distribution
{
    using System;
    using System.Runtime.Serialization;
    using Core.Properties;
    using Core.ErrorHandling;

    [Serializable]
    public class DistributionCannotCreateListInProtectedWorkbookException : TalbeviaException
    {
        public DistributionCannotCreateListInProtectedWorkbookException()
            : base(Resources.DistributionCannotCreateListInProtectedWorkbook)
        {
        }

        /// <summary>
        /// Deserialization constructor required by the serialization pattern; it only passes the
        /// stored data on to the base.
        /// </summary>
        protected DistributionCannotCreateListInProtectedWorkbookException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
