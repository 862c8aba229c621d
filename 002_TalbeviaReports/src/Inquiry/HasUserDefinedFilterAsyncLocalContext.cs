using System.Threading;

namespace Talbevia.Reports.Inquiry
{
    /// <summary>
    /// Tells whether the inquiry read in progress runs a filter the user wrote. The flag flows with
    /// the asynchronous call that set it, so concurrent reads each see their own.
    /// </summary>
    public class HasUserDefinedFilterAsyncLocalContext : IHasUserDefinedInquiryFilterAsyncLocalContext
    {
        private readonly AsyncLocal<bool> _hasUserDefinedFilter = new AsyncLocal<bool>();

        public bool HasUserDefinedFilter
        {
            get => _hasUserDefinedFilter.Value;
            set => _hasUserDefinedFilter.Value = value;
        }
    }
}
