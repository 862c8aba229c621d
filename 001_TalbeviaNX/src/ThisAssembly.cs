/*
 * Exposes the assembly's build metadata, such as version strings, configuration, name, root
 * namespace, source commit and release flags, as constants and static readonly values.
 */
using System;

static internal class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "7.1.847.25293";
    internal const string AssemblyInformationalVersion = "7.1.847+62cd7232f8";
    internal const string AssemblyName = "Talbevia.NX.Tools";
    internal const string AssemblyVersion = "7.1.847.25293";
    internal const string GitCommitId = "62cd7232f84fa26ee59dab9914b4577b227320b3";
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;
    internal const string RootNamespace = "Talbevia.NX.Tools";
    /// <summary>
    /// Both commit dates are built from the same raw tick count and marked as UTC.
    /// </summary>
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(639029470910000000, DateTimeKind.Utc);
    internal static readonly DateTime GitCommitDate = new DateTime(639029470910000000, DateTimeKind.Utc);
}
