// Stand-in for MvvmCross 5 (not served by the registry): the IoC container, the static Mvx
// facade and the naming-convention registration the core's App uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.IoC
{
    public class MvxSimpleIoCContainer
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public static MvxSimpleIoCContainer Instance { get; private set; } = new MvxSimpleIoCContainer();

        /// <summary>
        /// Starts a new, empty container, as a new process of the app would.
        /// </summary>
        public static MvxSimpleIoCContainer Initialize()
        {
            return Instance = new MvxSimpleIoCContainer();
        }

        public void RegisterSingleton(Type type, object instance)
        {
            lock (_lock)
            {
                _resolvers[type] = () => instance;
            }
        }

        public void LazyRegisterSingleton(Type type, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor);
            lock (_lock)
            {
                _resolvers[type] = () => lazy.Value;
            }
        }

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_lock)
            {
                if (!_resolvers.TryGetValue(type, out resolver))
                {
                    throw new InvalidOperationException("Failed to resolve type " + type.FullName);
                }
            }
            return resolver();
        }

        /// <summary>
        /// Creates a new instance, filling the constructor's parameters from the container.
        /// </summary>
        public object IocConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault()
                ?? throw new InvalidOperationException("No public constructor on " + type.FullName);
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException exception)
            {
                throw new InvalidOperationException("Failed to construct " + type.FullName, exception.InnerException);
            }
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }

        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t))
                .Where(pair => pair.ServiceTypes.Count > 0);
        }

        /// <summary>
        /// One lazily created instance per implementation type, shared by all its interfaces.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementationType = pair.ImplementationType;
                var lazy = new Lazy<object>(() => Mvx.IocConstruct(implementationType));
                foreach (var serviceType in pair.ServiceTypes)
                {
                    MvxSimpleIoCContainer.Instance.LazyRegisterSingleton(serviceType, () => lazy.Value);
                }
            }
        }
    }
}

namespace MvvmCross.Platform
{
    using MvvmCross.Platform.IoC;

    public static class Mvx
    {
        public static T Resolve<T>() where T : class
        {
            return (T)MvxSimpleIoCContainer.Instance.Resolve(typeof(T));
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(typeof(TInterface), instance);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxSimpleIoCContainer.Instance.LazyRegisterSingleton(typeof(TInterface), () => IocConstruct<TType>());
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor)
            where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.LazyRegisterSingleton(typeof(TInterface), constructor);
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return MvxSimpleIoCContainer.Instance.IocConstruct(type);
        }
    }
}
