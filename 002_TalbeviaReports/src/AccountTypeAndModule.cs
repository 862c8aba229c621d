/*
 * String codes for account types and modules; every constant equals its own name except
 * AdvancedFeaturesRestricted, which holds a different two-letter code.
 */
namespace Talbevia.Reports
{
    internal static class AccountType
    {
        public const string Asset = "Asset";
        public const string Liability = "Liability";
        public const string Income = "Income";
        public const string Expense = "Expense";
    }

    internal static class Module
    {
        public const string GI = "GI";
        public const string GL = "GL";
        public const string PM = "PM";
        public const string AdvancedFeaturesRestricted = "XX";
    }
}
