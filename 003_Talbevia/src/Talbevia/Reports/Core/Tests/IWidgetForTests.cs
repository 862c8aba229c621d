namespace Talbevia.Reports.Core.Tests
{
    /// <summary>
    /// A service type with no members, for tests that register an instance in a container and check
    /// that the same instance is resolved.
    /// </summary>
    public interface IWidgetForTests
    {
    }
}
