/*
 * Registers or unregisters the add-in with Excel by rewriting the OPEN values under the per-user
 * Excel Options key for versions 14.0, 15.0 and 16.0. Registering uses GetAddInName to choose the
 * 32-bit or 64-bit XLL and puts that entry first. Any OPEN entry that names a matching add-in is
 * removed, and the other entries are kept. GetAddInName decides bitness from Office registry
 * values, checking the 64-bit machine registry view before the 32-bit one, and then from the Excel
 * executable's binary type. It falls back to 32-bit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Talbevia.Reports.Core
{
    public static class Registration
    {
        /// <summary>
        /// These are values returned by the native GetBinaryType; only these two are acted on.
        /// </summary>
        public enum BinaryType: uint
        {
            SCS_32BIT_BINARY = 0,
            SCS_64BIT_BINARY = 6
        };

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool GetBinaryType(string lpApplicationName, out BinaryType lpBinaryType);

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
            // Each listed version is processed, and its Options key is created if absent, whether
            // or not that Excel version is installed.
            var officeVersionKeys = new[] { "14.0", "15.0", "16.0" };
            // Matches any entry containing a TalbeviaReports…xll name, so both bitness variants
            // and earlier entries are removed.
            var addInNameRegex = new Regex("TalbeviaReports.*\\.xll");
            foreach (var officeVersionKey in officeVersionKeys)
            {
                // Parses the key as a number for the version check in GetAddInName; for example,
                // "15.0" gives 15.
                var currentVersionNum = double.Parse(officeVersionKey, NumberStyles.Any, CultureInfo.InvariantCulture);
                var openRegEntriesKeyPath = $"Software\\Microsoft\\Office\\{officeVersionKey}\\Excel\\Options";
                var openRegEntriesKey = Registry.CurrentUser.OpenSubKey(openRegEntriesKeyPath, writable: true) ?? Registry.CurrentUser.CreateSubKey(openRegEntriesKeyPath);
                var newRegEntries = new List<string>();
                if (!uninstalling)
                {
                    var addInName = GetAddInName("TalbeviaReportsPro32.xll", "TalbeviaReportsPro64.xll", officeVersionKey, currentVersionNum);
                    // The new entry is added before any kept entries, so it is written as OPEN.
                    newRegEntries.Add($"/R \"{Path.Combine(installationPath, addInName)}\"");
                }

                // Every OPEN value is deleted, and non-matching ones are carried over in
                // enumeration order, so the loop below renumbers them without gaps.
                foreach (var valueName in openRegEntriesKey.GetValueNames())
                {
                    if (valueName.StartsWith("OPEN"))
                    {
                        var openEntry = openRegEntriesKey.GetValue(valueName).ToString();
                        if (!addInNameRegex.IsMatch(openEntry))
                        {
                            newRegEntries.Add(openEntry);
                        }

                        openRegEntriesKey.DeleteValue(valueName);
                    }
                }

                for (int i = 0; i < newRegEntries.Count; i++)
                {
                    // Names run OPEN, OPEN1, OPEN2 and so on; for example, three entries become
                    // OPEN, OPEN1 and OPEN2. On uninstall with no other entries, no OPEN values
                    // remain.
                    openRegEntriesKey.SetValue("OPEN" + (i == 0 ? "" : i.ToString()), newRegEntries[i]);
                }

                openRegEntriesKey.Close();
            }
        }

        public static string GetAddInName(string szXll32Name, string szXll64Name, string szOfficeVersionKey, double nVersion)
        {
            if (nVersion < 14 || !Environment.Is64BitOperatingSystem)   // pre Excel 2010 or 32 bit OS, always use 32 bit add-in
            {
                return szXll32Name;
            }
            // Outlook's Bitness value for this version is checked first, then the Click-to-Run
            // Platform value. Only "x64" or "x86" decides the result; anything else falls through.
            var officeKeyPaths = new[] { new { Path = $@"Software\Microsoft\Office\{szOfficeVersionKey}\Outlook", Name = "Bitness" },
                                         new { Path = @"Software\Microsoft\Office\ClickToRun\Configuration", Name = "Platform" } }; //ClickToRun Version
            // The 64-bit view is searched completely before the 32-bit view.
            RegistryView[] registryViews = { RegistryView.Registry64, RegistryView.Registry32 };
            foreach (RegistryView registryView in registryViews)
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    foreach (var officeKeyPath in officeKeyPaths) //first check Office bitness registry key (prefered) 
                    {
                        using (var officeKey = hklm.OpenSubKey(officeKeyPath.Path, false))
                        {
                            var officeBitness = officeKey?.GetValue(officeKeyPath.Name)?.ToString();
                            if (officeBitness == "x64")
                            {
                                return szXll64Name;
                            }
                            else if (officeBitness == "x86")
                            {
                                return szXll32Name;
                            }
                        }
                    }

                    using (var officeKey = hklm.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\excel.exe", false)) //else lookup exe key (advanced search to ensure correct viewscope)
                    {
                        // The default value of the App Paths key holds the path to the Excel
                        // executable.
                        var excelPath = officeKey?.GetValue("")?.ToString();                   
                        try
                        {
                            if (excelPath == null || !File.Exists(excelPath))
                            {
                                // Skips to the next registry view.
                                continue;
                            }
                            GetBinaryType(excelPath, out var excelBitness);
                            // Other binary types match neither case and fall through to the next
                            // view.
                            switch (excelBitness)
                            {
                                case BinaryType.SCS_32BIT_BINARY:
                                    return szXll32Name;
                                case BinaryType.SCS_64BIT_BINARY:
                                    return szXll64Name;
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }

            // Reached when neither registry view gives an answer.
            return szXll32Name;
        }
    }
}
