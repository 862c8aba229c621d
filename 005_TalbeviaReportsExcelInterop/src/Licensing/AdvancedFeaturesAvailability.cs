/*
 * Two availability states; NotAvailable is listed first, so the default enum value means not
 * available.
 */
namespace Talbevia.Reports.ExcelInterop.Licensing;

public enum AdvancedFeaturesAvailability
{
    NotAvailable,
    Available
}
