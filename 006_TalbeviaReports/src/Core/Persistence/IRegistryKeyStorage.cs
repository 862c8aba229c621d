/*
 * Reads and writes named values under one registry key; the Find methods return null when the key
 * or the value is absent.
 */
using Microsoft.Win32;

namespace Talbevia.Reports.Core.Persistence
{
    public interface IRegistryKeyStorage
    {
        bool? FindBool(string name);
        int? FindInt(string name);
        void SetValue(string name, object value, RegistryValueKind valueKind);
        void SetValue(string name, object value);
        void SetValueIfNotExists(string name, object value, RegistryValueKind valueKind);
        void SetValueIfNotExists(string name, object value);
    }
}
