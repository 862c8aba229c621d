using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Talbevia.Reports.Core.ResourceManagement
{
    [TestClass]
    public class ManagedDisposableBaseTests
    {
        private class CountingDisposable : ManagedDisposableBase
        {
            public int DisposeCount { get; private set; }

            protected override void OnDispose() => DisposeCount++;
        }

        [TestMethod]
        public async Task Dispose__Called_Repeatedly_And_Asynchronously__Releases_Once()
        {
            var disposable = new CountingDisposable();

            disposable.Dispose();
            disposable.Dispose();
            await disposable.DisposeAsync();

            disposable.DisposeCount.Should().Be(1);
            disposable.IsDisposed.Should().BeTrue();
        }
    }
}
