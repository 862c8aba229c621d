/*
 * Stores named values under HKEY_CURRENT_USER, at a base path joined with a subpath. Each call
 * opens and disposes the key itself. Writes create the key when needed. Reads open it read-only
 * and treat a missing key the same as a missing value, returning null.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.Core.Persistence
{
    [ExcludeFromCodeCoverage]
    public class RegistryKeyStorage : IRegistryKeyStorage
    {
        /// <summary>
        /// Creates instances per subpath; the empty default yields the base path followed by a
        /// trailing backslash.
        /// </summary>
        public delegate IRegistryKeyStorage Factory(string subpath = "");

        private const string DefaultBasePath = @"Software\Talbevia\Talbevia Reports";
        private readonly string _fullPath;

        public RegistryKeyStorage(string subpath)
            : this(subpath, new BasePathValue(DefaultBasePath))
        {
        }

        public RegistryKeyStorage(string subPath, BasePathValue basePath)
        {
            // Trailing backslashes on the base are trimmed before joining, so base "A\" or "A"
            // with subpath "B" both give "A\B".
            _fullPath = basePath.Value.TrimEnd('\\') + @"\" + subPath;
        }

        public bool? FindBool(string name)
        {
            // Convert.ToBoolean accepts "True"/"False" strings and treats any nonzero number as
            // true; other strings throw FormatException.
            return Find(name, v => Convert.ToBoolean(v));
        }

        public int? FindInt(string name)
        {
            // A direct unboxing cast, so only a DWORD stored value converts; a REG_SZ value throws
            // InvalidCastException.
            return Find(name, v => (int)v);
        }

        public void SetValue(string name, object value)
        {
            SetValue(name, value, RegistryValueKind.String);
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(_fullPath))
            {
                subKey.SetValue(name, value, valueKind);
            }
        }

        public void SetValueIfNotExists(string name, object value)
        {
            SetValueIfNotExists(name, value, RegistryValueKind.String);
        }

        public void SetValueIfNotExists(string name, object value, RegistryValueKind valueKind)
        {
            // The existence check and the write open the key separately, so a value written
            // between them is overwritten.
            if (GetValue(name) == null)
                SetValue(name, value, valueKind);
        }

        private T? Find<T>(string name, Func<object, T> convert) where T : struct
        {
            // GetValue yields null for both a missing key and a missing name, and both end up as a
            // null result here.
            object value = GetValue(name);

            if (value == null)
                return null;

            return convert(value);
        }

        private object GetValue(string name)
        {
            using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(_fullPath, false))
            {
                return subKey?.GetValue(name);
            }
        }
    }
}
