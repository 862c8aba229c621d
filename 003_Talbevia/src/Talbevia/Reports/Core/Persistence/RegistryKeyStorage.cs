/*
 * Reads and writes named values under one subkey of HKEY_CURRENT_USER, whose path is a base path
 * joined with a subpath. Reads open the key read-only and return null when either the key or the
 * value is missing. Writes create the key if needed. BasePathValue carries a different base path
 * into the second constructor.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Talbevia.Reports.Core.Persistence
{
    [ExcludeFromCodeCoverage]
    public struct BasePathValue
    {
        public readonly string Value;

        public BasePathValue(string value)
        {
            Value = value;
        }
    }

    [ExcludeFromCodeCoverage]
    public class RegistryKeyStorage : IRegistryKeyStorage
    {
        public delegate IRegistryKeyStorage Factory(string subpath = "");
        private const string DefaultBasePath = @"Software\Talbevia\Talbevia Reports";
        private readonly string _fullPath;

        public RegistryKeyStorage(string subpath) : this(subpath, new BasePathValue(DefaultBasePath))
        {
        }

        public RegistryKeyStorage(string subPath, BasePathValue basePath)
        {
            // Trailing backslashes are trimmed so exactly one separator joins the parts; for
            // example, base "A\B\" and subpath "C" give "A\B\C". An empty subpath leaves a
            // trailing backslash.
            _fullPath = basePath.Value.TrimEnd('\\') + @"\" + subPath;
        }

        public bool? FindBool(string name)
        {
            // Convert.ToBoolean accepts strings such as "True" and numbers, where any nonzero
            // value means true.
            return Find(name, value => Convert.ToBoolean(value));
        }

        public int? FindInt(string name)
        {
            // The cast works only when the stored value is a DWORD; any other kind throws
            // InvalidCastException.
            return Find(name, value => (int)value);
        }

        public void SetValue(string name, object value)
        {
            // The overloads without a kind store values as REG_SZ strings.
            SetValue(name, value, RegistryValueKind.String);
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_fullPath))
            {
                key.SetValue(name, value, valueKind);
            }
        }

        public void SetValueIfNotExists(string name, object value)
        {
            SetValueIfNotExists(name, value, RegistryValueKind.String);
        }

        public void SetValueIfNotExists(string name, object value, RegistryValueKind valueKind)
        {
            var existing = GetValue(name);
            if (existing == null)
            {
                SetValue(name, value, valueKind);
            }
        }

        private T? Find<T>(string name, Func<object, T> convert) where T : struct
        {
            var value = GetValue(name);
            return value == null ? (T?)null : convert.Invoke(value);
        }

        private object GetValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(_fullPath, false))
            {
                return key?.GetValue(name);
            }
        }
    }
}
