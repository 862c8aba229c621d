using System;
using Autofac;
using Autofac.Extras.Moq;
using Microsoft.Reactive.Testing;
using Moq;

namespace Talbevia.Reports.Core.Tests
{
    /// <summary>
    /// Base of the tests: Mocker builds the class under test with a mock for every dependency that
    /// onBeforeBuild does not register.
    /// </summary>
    public class AutoMockingTestsBase : ReactiveTest, IDisposable
    {
        protected AutoMock Mocker { get; }

        public AutoMockingTestsBase(Action<ContainerBuilder> onBeforeBuild = null, MockBehavior mockBehavior = MockBehavior.Default)
        {
            Mocker = AutoMock.GetFromRepository(mockBehavior, onBeforeBuild);
        }

        public void Dispose() => Mocker.Dispose();
    }
}
