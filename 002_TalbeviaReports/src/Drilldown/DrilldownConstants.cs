/*
 * Shared drilldown constants: quantity and currency use identical number format strings, and the
 * redirect prefix ends in an open query parameter.
 */
namespace Talbevia.Reports.Drilldown
{
public static class DrilldownConstants
{
public const string QuantityFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
public const string CurrencyFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"\"-\"\"??_);_(@_)";
public const string RedirectUrl = "https://secure.vendor.example/redirect.htm?u=";
}
}
