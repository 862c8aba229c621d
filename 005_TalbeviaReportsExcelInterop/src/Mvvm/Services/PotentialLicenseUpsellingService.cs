/*
 * Turns a ModuleNotLicensedException into an upgrade prompt and leaves any other exception to the
 * caller by returning false. Both public overloads go through HandleInternal, and they differ only
 * in an optional feature name used in the dialog title.
 */
using System;
using Talbevia.Reports.Core.Licensing;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;
using Talbevia.Reports.ExcelInterop.View;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services
{
    public class PotentialLicenseUpsellingService : IPotentialLicenseUpselling
    {
        private readonly IOpenUri _openUri;
        private readonly IMessageDialogService _messageDialogService;

        public PotentialLicenseUpsellingService(IOpenUri openUri, IMessageDialogService messageDialogService)
        {
            _openUri = openUri;
            _messageDialogService = messageDialogService;
        }

        public bool HandleIfNeeded(Exception exception, IntPtr? owner = null)
        {
            return HandleInternal(exception, null, owner);
        }

        public bool HandleIfNeeded(Exception exception, string featureName, IntPtr? owner = null)
        {
            return HandleInternal(exception, featureName, owner);
        }

        private bool HandleInternal(Exception exception, string featureName, IntPtr? owner = null)
        {
            // Returning false here also means no dialog appears, so callers can fall back to their
            // own error display.
            if (!(exception is ModuleNotLicensedException moduleNotLicensedException))
            {
                return false;
            }

            // Example: featureName "Reports" gives "Reports - " followed by the not-licensed text,
            // while null gives that text alone.
            var title = featureName == null ? Resources.FeatureNotLicensed : $"{featureName} - {Resources.FeatureNotLicensed}";
            var shouldUpgrade = _messageDialogService.ShowModal(
                title,
                Resources.UnlockThisFeatureByUpgradingYourLicense,
                owner,
                Resources.Upgrade);

            // ParseQueryString on an empty string yields a collection whose ToString URL-encodes
            // its pairs, so the URL and the module name are escaped when they are interpolated
            // below.
            var queryParams = System.Web.HttpUtility.ParseQueryString(string.Empty);
            queryParams.Add("connectionUri", moduleNotLicensedException.ConnectionUrl);
            queryParams.Add("requestedModule", moduleNotLicensedException.ModuleName);

            if (shouldUpgrade)
            {
                _openUri.Open($"https://vendor.example/upgrade?{queryParams}");
            }

            // True is returned whether or not the user chose to upgrade; it signals only that the
            // exception was handled.
            return true;
        }
    }
}
