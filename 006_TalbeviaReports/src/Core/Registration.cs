/*
 * Adds or removes an Excel add-in load entry in the current user's Excel Options key for Office
 * 14.0, 15.0 and 16.0. For each version, every existing OPEN* value is read and deleted, entries
 * naming a TalbeviaReports .xll are dropped, and the rest are rewritten as a gap-free OPEN, OPEN1,
 * OPEN2… sequence. When registering, the matching 32- or 64-bit xll goes first as OPEN.
 * GetAddInName picks the bitness from HKLM registry hints in the 64- and then 32-bit views, then
 * from the binary type of excel.exe, and otherwise falls back to 32-bit.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Talbevia.Reports.Core
{
    public static class Registration
    {
        public static void RegisterAddIn(string installationPath)
        {
            UpdateRegistry(installationPath, false);
        }

        public static void UnRegisterAddIn(string installationPath)
        {
            UpdateRegistry(installationPath, true);
        }

        private static void UpdateRegistry(string installationPath, bool uninstalling)
        {
            var officeVersionKeys = new[] { "14.0", "15.0", "16.0" };
            // The pattern is unanchored, so it matches the add-in name anywhere inside the stored
            // "/R \"...\"" string, for either bitness. This makes re-registering replace old
            // entries instead of duplicating them.
            var regex = new Regex(@"TalbeviaReports.*\.xll");

            foreach (string szOfficeVersionKey in officeVersionKeys)
            {
                double nVersion = double.Parse(szOfficeVersionKey, NumberStyles.Any, CultureInfo.InvariantCulture);

                string excelRegistryKey = string.Format(@"Software\Microsoft\Office\{0}\Excel\Options", szOfficeVersionKey);
                RegistryKey registry = Registry.CurrentUser.OpenSubKey(excelRegistryKey, true);

                // A missing Options key is created, so the steps below never work with a null key.
                if (registry == null)
                    registry = Registry.CurrentUser.CreateSubKey(excelRegistryKey);

                var filenames = new List<string>();

                if (!uninstalling)
                {
                    const string szXll32Name = "TalbeviaReportsPro32.xll";
                    const string szXll64Name = "TalbeviaReportsPro64.xll";

                    string name = GetAddInName(szXll32Name, szXll64Name, szOfficeVersionKey, nVersion);
                    // Example: installationPath C:\App with the 64-bit choice stores /R
                    // "C:\App\TalbeviaReportsPro64.xll".
                    filenames.Add("/R \"" + Path.Combine(installationPath, name) + "\"");
                }

                // GetValueNames returns an array snapshot, so deleting values inside this loop
                // does not disturb the iteration.
                foreach (string szName in registry.GetValueNames())
                {
                    if (szName.StartsWith("OPEN"))
                    {
                        string szOpen = registry.GetValue(szName).ToString();

                        if (!regex.IsMatch(szOpen))
                            filenames.Add(szOpen);

                        registry.DeleteValue(szName);
                    }
                }

                // Example: the add-in plus two foreign entries previously at OPEN and OPEN3 are
                // written as OPEN (add-in), OPEN1 and OPEN2.
                for (int i = 0; i < filenames.Count; i++)
                {
                    registry.SetValue("OPEN" + (i == 0 ? "" : i.ToString()), filenames[i]);
                }

                registry.Close();
            }
        }

        /// <summary>
        /// Only these two GetBinaryType results are acted on; any other value falls through to the
        /// next option.
        /// </summary>
        public enum BinaryType : uint
        {
            SCS_32BIT_BINARY = 0,
            SCS_64BIT_BINARY = 6
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetBinaryType(string lpApplicationName, out BinaryType lpBinaryType);

        public static string GetAddInName(
            string szXll32Name,
            string szXll64Name,
            string szOfficeVersionKey,
            double nVersion)
        {
            // Before version 14 or on a 32-bit OS, only the 32-bit add-in is chosen.
            if (nVersion < 14 || !Environment.Is64BitOperatingSystem)
                return szXll32Name;

            // The 64-bit registry view is tried first, so its hints win over the 32-bit view's.
            RegistryView[] views = { RegistryView.Registry64, RegistryView.Registry32 };

            var registryPaths = new[]
            {
                new
                {
                    Path = $@"Software\Microsoft\Office\{szOfficeVersionKey}\Outlook",
                    Name = "Bitness"
                },
                new
                {
                    Path = @"Software\Microsoft\Office\ClickToRun\Configuration",
                    Name = "Platform"
                }
            };

            foreach (RegistryView view in views)
            {
                using (RegistryKey hklm_view = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    foreach (var registryPath in registryPaths)
                    {
                        using (RegistryKey product = hklm_view.OpenSubKey(registryPath.Path, false))
                        {
                            string appPath = product?.GetValue(registryPath.Name)?.ToString();

                            // An absent value or any text other than "x64"/"x86" falls through to
                            // the next hint.
                            switch (appPath)
                            {
                                case "x64":
                                    return szXll64Name;
                                case "x86":
                                    return szXll32Name;
                            }
                        }
                    }

                    using (RegistryKey product = hklm_view.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\excel.exe", false))
                    {
                        string appPath = product?.GetValue(string.Empty)?.ToString();

                        try
                        {
                            // continue moves to the next registry view, and the using block still
                            // disposes the key.
                            if (appPath == null || !File.Exists(appPath))
                                continue;

                            GetBinaryType(appPath, out BinaryType binaryType);

                            switch (binaryType)
                            {
                                case BinaryType.SCS_32BIT_BINARY:
                                    return szXll32Name;
                                case BinaryType.SCS_64BIT_BINARY:
                                    return szXll64Name;
                            }
                        }
                        catch
                        {
                            // Just discard, move on to the next option
                        }
                    }
                }
            }

            // Reached when neither view gave a decision.
            return szXll32Name;
        }
    }
}
