/*
 * Serializable exception saying that a named sheet is missing from the workbook.
 */
namespace Talbevia.Reports.Distribution
{
    using System;
    using System.Runtime.Serialization;
    using Core.ErrorHandling;

    [Serializable]
    public class DistributionListNotFoundException : TalbeviaException
    {
        /// <summary>
        /// The message is built by concatenation rather than from resources, so it stays in
        /// English; a null name gives "Sheet '' does not exist in this workbook".
        /// </summary>
        public DistributionListNotFoundException(string distributionListName)
            : base("Sheet '" + distributionListName + "' does not exist in this workbook")
        {
        }

        protected DistributionListNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
