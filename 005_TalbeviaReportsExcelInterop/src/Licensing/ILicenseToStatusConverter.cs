/*
 * Maps a License object to a LicenseStatus through one synchronous call.
 */
using Talbevia.Reports.Core.Licensing;

namespace Talbevia.Reports.ExcelInterop.Licensing;

public interface ILicenseToStatusConverter
{
    LicenseStatus Convert(License license);
}
