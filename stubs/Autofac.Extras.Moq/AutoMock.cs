// Stand-in for Autofac.Extras.Moq's AutoMock (not served by the registry): the members the tests call.
// A container that resolves every interface or abstract class nobody registered to one Moq mock
// per type, and builds concrete classes with their dependencies resolved the same way.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Features.ResolveAnything;
using Moq;

namespace Autofac.Extras.Moq
{
    public sealed class AutoMock : IDisposable
    {
        private readonly MockRepository _repository;
        private readonly ConcurrentDictionary<Type, Mock> _mocks = new ConcurrentDictionary<Type, Mock>();

        private AutoMock(MockBehavior behavior, Action<ContainerBuilder> beforeBuild)
        {
            _repository = new MockRepository(behavior);
            var builder = new ContainerBuilder();
            builder.RegisterSource(new MockRegistrationSource(this));
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(type => !type.IsAbstract && !type.IsInterface));
            beforeBuild?.Invoke(builder);
            Container = builder.Build();
        }

        public IContainer Container { get; }

        public static AutoMock GetLoose(Action<ContainerBuilder> beforeBuild = null) => new AutoMock(MockBehavior.Loose, beforeBuild);

        public static AutoMock GetStrict(Action<ContainerBuilder> beforeBuild = null) => new AutoMock(MockBehavior.Strict, beforeBuild);

        public static AutoMock GetFromRepository(MockBehavior behavior, Action<ContainerBuilder> beforeBuild = null) => new AutoMock(behavior, beforeBuild);

        /// <summary>
        /// The mock that is handed to every class that depends on T.
        /// </summary>
        public Mock<T> Mock<T>() where T : class => (Mock<T>)GetMock(typeof(T));

        public T Create<T>(params Parameter[] parameters) => Container.Resolve<T>(parameters);

        public void Dispose() => Container.Dispose();

        private Mock GetMock(Type type) => _mocks.GetOrAdd(type, t =>
        {
            var create = typeof(MockRepository).GetMethods()
                .Single(m => m.Name == nameof(MockRepository.Create) && m.IsGenericMethod && m.GetParameters().Length == 0);
            return (Mock)create.MakeGenericMethod(t).Invoke(_repository, null);
        });

        private sealed class MockRegistrationSource : IRegistrationSource
        {
            private readonly AutoMock _owner;

            public MockRegistrationSource(AutoMock owner)
            {
                _owner = owner;
            }

            public bool IsAdapterForIndividualComponents => false;

            public IEnumerable<IComponentRegistration> RegistrationsFor(Service service, Func<Service, IEnumerable<ServiceRegistration>> registrationAccessor)
            {
                // Only types that nobody registered, and that a mock can stand for.
                if (!(service is TypedService typedService) || registrationAccessor(service).Any())
                    return Enumerable.Empty<IComponentRegistration>();

                var type = typedService.ServiceType;
                // Autofac's own services (IStartable, ...) and collections are left to the container.
                if (!(type.IsInterface || type.IsAbstract) || type.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(type)
                    || type.Assembly == typeof(IContainer).Assembly
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                    return Enumerable.Empty<IComponentRegistration>();

                return new[]
                {
                    RegistrationBuilder.ForDelegate(type, (context, parameters) => _owner.GetMock(type).Object)
                        .As(service)
                        .SingleInstance()
                        .CreateRegistration()
                };
            }
        }
    }
}
