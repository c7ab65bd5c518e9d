// Stand-in for the StructureMap 2.x API the setup wizard calls: ObjectFactory.Container,
// Configure/Scan of an assembly, [PluginFamily]/[Pluggable(key)] and GetNamedInstance<T>(key).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace StructureMap
{
    /// <summary>Marks a base type whose [Pluggable] subtypes are registered by a scan.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluginFamilyAttribute : Attribute
    {
    }

    /// <summary>Registers a concrete type under its plugin family with the given key.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluggableAttribute : Attribute
    {
        public PluggableAttribute(string concreteKey)
        {
            ConcreteKey = concreteKey;
        }

        public string ConcreteKey { get; }
    }

    public class StructureMapException : Exception
    {
        public StructureMapException(string message) : base(message)
        {
        }
    }

    public interface IAssemblyScanner
    {
        void Assembly(string assemblyName);
        void LookForRegistries();
    }

    public sealed class ConfigurationExpression
    {
        internal readonly List<Assembly> Assemblies = new List<Assembly>();

        public void Scan(Action<IAssemblyScanner> action)
        {
            var scanner = new AssemblyScanner();
            action(scanner);
            Assemblies.AddRange(scanner.Assemblies);
        }

        private sealed class AssemblyScanner : IAssemblyScanner
        {
            internal readonly List<Assembly> Assemblies = new List<Assembly>();

            public void Assembly(string assemblyName)
            {
                Assemblies.Add(System.Reflection.Assembly.Load(assemblyName));
            }

            /// <summary>Registry classes are not part of this stand-in, so there are none to apply.</summary>
            public void LookForRegistries()
            {
            }
        }
    }

    public interface IContainer
    {
        void Configure(Action<ConfigurationExpression> configure);
    }

    public sealed class Container : IContainer
    {
        // plugin family -> key -> concrete type
        private readonly Dictionary<Type, Dictionary<string, Type>> _families = new Dictionary<Type, Dictionary<string, Type>>();

        public void Configure(Action<ConfigurationExpression> configure)
        {
            var expression = new ConfigurationExpression();
            configure(expression);
            lock (_families)
            {
                foreach (Type type in expression.Assemblies.SelectMany(a => a.GetTypes()))
                {
                    var pluggable = type.GetCustomAttribute<PluggableAttribute>();
                    if (pluggable == null || type.IsAbstract)
                        continue;
                    for (Type family = type.BaseType; family != null; family = family.BaseType)
                        Register(family, pluggable.ConcreteKey, type);
                }
            }
        }

        private void Register(Type family, string key, Type concrete)
        {
            if (family.GetCustomAttribute<PluginFamilyAttribute>() == null)
                return;
            Dictionary<string, Type> plugins;
            if (!_families.TryGetValue(family, out plugins))
                _families[family] = plugins = new Dictionary<string, Type>();
            plugins[key] = concrete;
        }

        public T GetInstance<T>(string instanceKey)
        {
            Type concrete = null;
            lock (_families)
            {
                Dictionary<string, Type> plugins;
                if (_families.TryGetValue(typeof(T), out plugins))
                    plugins.TryGetValue(instanceKey, out concrete);
            }
            if (concrete == null)
                throw new StructureMapException(string.Format("StructureMap Exception Code:  200\nCould not find an Instance named \"{0}\" for PluginType {1}", instanceKey, typeof(T).FullName));
            // This stub needs a public parameterless constructor and builds a new object on each
            // call, whereas StructureMap picks a constructor and fills its arguments from the
            // container.
            return (T)Activator.CreateInstance(concrete);
        }
    }

    public static class ObjectFactory
    {
        private static readonly Container _container = new Container();

        public static IContainer Container
        {
            get { return _container; }
        }

        public static T GetNamedInstance<T>(string instanceKey)
        {
            return _container.GetInstance<T>(instanceKey);
        }
    }
}
