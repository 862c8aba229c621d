/*
 * Readable and writable flag recording whether a user-defined inquiry filter is present.
 */
namespace Talbevia.Reports.Inquiry
{
    public interface IHasUserDefinedInquiryFilterAsyncLocalContext
    {
        bool HasUserDefinedFilter { get; set; }
    }
}
