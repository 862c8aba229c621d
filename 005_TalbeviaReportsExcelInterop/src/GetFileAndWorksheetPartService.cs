/*
 * Splits a reference at its last '!' and returns everything before it, so '[Book]Sheet!A1' gives
 * '[Book]Sheet'. Find returns null when there is no '!', while Get throws
 * ReferenceNotFullyQualifiedException.
 */
using Talbevia.Reports.Core.ErrorHandling;

namespace Talbevia.Reports.ExcelInterop
{
    public class GetFileAndWorksheetPartService: IGetFileAndWorksheetPart
    {
        public string? Find(string reference)
        {
            var index = reference.LastIndexOf('!');
            if (index < 0)
            {
                return null;
            }

            return reference.Substring(startIndex: 0, index);
        }

        public string Get(string fullyQualifiedReference)
        {
            return Find(fullyQualifiedReference) ?? throw new ReferenceNotFullyQualifiedException(fullyQualifiedReference);
        }
    }
}
