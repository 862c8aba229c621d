/*
 * Internal contract exposing an error title and whether stack trace details are offered.
 */
namespace Talbevia.Reports.ErrorHandling
{
internal interface ITalbeviaException
{
bool ShouldOfferStackTraceDetails { get; }
string Title { get; }
}
}
