/*
 * Wraps the raw application range lookup so that a missing range surfaces as
 * NoApplicationRangeByReferenceException instead of a null or a raw COM error.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Talbevia.Reports.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetApplicationRangeService : IGetApplicationRange
    {
        private readonly IGetApplicationRangeRaw _getApplicationRangeRaw;
        private readonly ISpecializeComException _specializeComException;

        public GetApplicationRangeService(
            IGetApplicationRangeRaw getApplicationRangeRaw,
            ISpecializeComException specializeComException)
        {
            _getApplicationRangeRaw = getApplicationRangeRaw;
            _specializeComException = specializeComException;
        }

        public Range Get(string rangeReference)
        {
            // A null result and a COM error that ISpecializeComException classifies as
            // NameNotFoundComException both become the same exception carrying the reference.
            // Other COM errors pass through unchanged.
            try
            {
                return _getApplicationRangeRaw.Get(rangeReference)
                       ?? throw new NoApplicationRangeByReferenceException(rangeReference);
            }
            catch (COMException e) when (_specializeComException.Specialize(e) is NameNotFoundComException)
            {
                throw new NoApplicationRangeByReferenceException(rangeReference);
            }
        }
    }
}
