using Autofac;

namespace Talbevia.Reports.Core
{
    /// <summary>
    /// Holds the add-in's container for code that Excel creates itself (ribbon, UDFs, VBA entry
    /// points) and so cannot receive dependencies through a constructor. Null until the add-in sets
    /// it, and again after shutdown.
    /// </summary>
    public static class ServiceLocator
    {
        public static IContainer Container { get; set; }
    }
}
