/*
 * Inspects an exception, optionally together with a feature name, and returns a bool telling
 * whether it handled it.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.Mvvm.Services;

public interface IPotentialLicenseUpselling
{
    bool HandleIfNeeded(
        Exception exception,
        nint? owner = default);

    bool HandleIfNeeded(
        Exception exception,
        string featureName,
        nint? owner = default);
}
