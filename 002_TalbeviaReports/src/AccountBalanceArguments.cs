using Talbevia.Reports.Functions.Common;

namespace Talbevia.Reports
{
    /// <summary>
    /// The worksheet arguments of the GL balance functions. Ranges are kept as typed, and From, To
    /// and PostStatus as raw Excel values with their argument names, to be coerced later.
    /// </summary>
    public class AccountBalanceArguments
    {
        public string Ledger { get; set; }
        public string AccountClass { get; set; }
        public string Account { get; set; }
        public string Subaccount { get; set; }
        public string Branch { get; set; }
        public IFunctionArgument<object> From { get; set; }
        public IFunctionArgument<object> To { get; set; }
        public IFunctionArgument<object> PostStatus { get; set; }
    }
}
