// Stand-in for FreshMvvm's FreshIOC: a simple type map; each registration gives one shared instance.
using System;
using System.Collections.Generic;

namespace FreshMvvm
{
    public static class FreshIOC
    {
        public static FreshIOCContainer Container { get; } = new FreshIOCContainer();
    }

    public class FreshIOCContainer
    {
        readonly object gate = new object();
        readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public void Register<TInterface, TImplementation>() where TImplementation : class, TInterface
        {
            lock (gate)
            {
                types[typeof(TInterface)] = typeof(TImplementation);
                instances.Remove(typeof(TInterface));
            }
        }

        public T Resolve<T>() where T : class
        {
            lock (gate)
            {
                if (instances.TryGetValue(typeof(T), out var instance))
                    return (T)instance;
                // Unregistered types throw here; real FreshIOC can build an unregistered concrete
                // class.
                if (!types.TryGetValue(typeof(T), out var type))
                    throw new InvalidOperationException("Nothing registered for " + typeof(T).FullName);
                instance = Activator.CreateInstance(type);
                instances[typeof(T)] = instance;
                return (T)instance;
            }
        }
    }
}
