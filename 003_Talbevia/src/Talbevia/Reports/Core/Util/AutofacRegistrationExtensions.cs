using System;
using Autofac;
using Autofac.Builder;

namespace Talbevia.Reports.Core.Util
{
    /// <summary>
    /// The lifetimes the composition roots use, each binding an implementation to one, two or
    /// three services.
    /// </summary>
    public static class AutofacRegistrationExtensions
    {
        /// <summary>
        /// Runs the registration groups in order on the builder; null entries (e.g. an absent
        /// onBeforeBuild) are skipped. A later group wins when two register the same service.
        /// </summary>
        public static ContainerBuilder RegisterAll(this ContainerBuilder builder, params Action<ContainerBuilder>[] registrations)
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (registrations == null)
                return builder;

            foreach (var registration in registrations)
                registration?.Invoke(builder);

            return builder;
        }

        /// <summary>
        /// One instance for the whole container, child scopes included.
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterSingleton<TImplementation, TService>(this ContainerBuilder builder)
            where TImplementation : class, TService
            where TService : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService>().SingleInstance();
        }

        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterSingleton<TImplementation, TService1, TService2>(this ContainerBuilder builder)
            where TImplementation : class, TService1, TService2
            where TService1 : notnull
            where TService2 : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService1, TService2>().SingleInstance();
        }

        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterSingleton<TImplementation, TService1, TService2, TService3>(this ContainerBuilder builder)
            where TImplementation : class, TService1, TService2, TService3
            where TService1 : notnull
            where TService2 : notnull
            where TService3 : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService1, TService2, TService3>().SingleInstance();
        }

        /// <summary>
        /// A new instance for every resolve.
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterPerDependency<TImplementation, TService>(this ContainerBuilder builder)
            where TImplementation : class, TService
            where TService : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService>().InstancePerDependency();
        }

        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterPerDependency<TImplementation, TService1, TService2>(this ContainerBuilder builder)
            where TImplementation : class, TService1, TService2
            where TService1 : notnull
            where TService2 : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService1, TService2>().InstancePerDependency();
        }

        /// <summary>
        /// One instance per lifetime scope: each connection (or workbook) child scope gets its own,
        /// and the root container has its own as well, so the service also resolves outside any
        /// child scope.
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterPerConnectionScope<TImplementation, TService>(this ContainerBuilder builder)
            where TImplementation : class, TService
            where TService : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService>().InstancePerLifetimeScope();
        }

        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterPerConnectionScope<TImplementation, TService1, TService2>(this ContainerBuilder builder)
            where TImplementation : class, TService1, TService2
            where TService1 : notnull
            where TService2 : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService1, TService2>().InstancePerLifetimeScope();
        }
    }
}
