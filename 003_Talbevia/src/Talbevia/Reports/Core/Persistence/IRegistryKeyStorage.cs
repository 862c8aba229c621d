/*
 * Contract for reading nullable bool and int values, where null means not found, and for writing
 * named values, optionally only when they are absent, in one registry location.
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
