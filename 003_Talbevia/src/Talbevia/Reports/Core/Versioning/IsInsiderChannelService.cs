using System;
using Talbevia.Reports.Core.Persistence;

namespace Talbevia.Reports.Core.Versioning
{
    /// <summary>
    /// Reads the IsInsiderChannel value under the product's registry key; a missing value means
    /// the stable channel.
    /// </summary>
    public class IsInsiderChannelService : IIsInsiderChannel
    {
        public const string RegistryValueName = "IsInsiderChannel";

        private readonly Func<string, IRegistryKeyStorage> _registryKeyStorageFactory;

        public IsInsiderChannelService(Func<string, IRegistryKeyStorage> registryKeyStorageFactory)
        {
            _registryKeyStorageFactory = registryKeyStorageFactory;
        }

        public bool IsInsider => _registryKeyStorageFactory(string.Empty).FindBool(RegistryValueName) ?? false;
    }
}
