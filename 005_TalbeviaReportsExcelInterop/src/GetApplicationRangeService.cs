/*
 * Turns a range reference into a Range and raises NoApplicationRangeByReferenceException whenever
 * the reference cannot be resolved. The actual Excel call is left to the raw lookup. The COM
 * exception specializer tells a missing name apart from other COM failures.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    /// <summary>
    /// Gets the range by the given reference from the excel application object.
    /// </summary>
    public class GetApplicationRangeService: IGetApplicationRange
    {
        private readonly IGetApplicationRangeRaw _getApplicationRangeRaw;
        private readonly ISpecializeComException _specializeComException;

        public GetApplicationRangeService(IGetApplicationRangeRaw getApplicationRangeRaw, ISpecializeComException specializeComException)
        {
            _getApplicationRangeRaw = getApplicationRangeRaw;
            _specializeComException = specializeComException;
        }

        /// <inheritdoc />
        public Range Get(string rangeReference)
        {
            try
            {
                // A null result from the raw lookup is reported the same way as a missing name.
                return _getApplicationRangeRaw.Get(rangeReference) ??
                       throw new NoApplicationRangeByReferenceException(rangeReference);
            }
            catch (COMException ex) when (_specializeComException.Specialize(ex) is NameNotFoundComException) 
            {
                // This point is reached only when the specializer classifies the COM error as
                // NameNotFoundComException. Any other COMException fails the filter and propagates
                // unchanged.
                throw new NoApplicationRangeByReferenceException(rangeReference);
            }
        }
    }
}
