using System.Collections.Concurrent;
using System.Reflection;

namespace QuaraNo.Common
{
    /// <summary>
    /// Finds types by name or by base type across the application's assemblies.
    /// </summary>
    public static class TypeResolveHelper
    {
        private static readonly ConcurrentDictionary<string, Type> ResolvedNames = new();
        private static readonly ConcurrentDictionary<Type, List<Type>> AssemblyScans = new();

        /// <summary>
        /// The type with this full or assembly-qualified name, or null when no loaded assembly has
        /// it.
        /// </summary>
        public static Type Resolve(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName)) return null;
            typeName = typeName.Trim();

            if (ResolvedNames.TryGetValue(typeName, out var cached)) return cached;

            var type = Type.GetType(typeName, false);
            if (type == null)
            {
                // An assembly-qualified name from an older build still matches on its full name.
                var fullName = typeName.Split(',')[0].Trim();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(fullName, false);
                    if (type != null) break;
                }
            }

            // Unknown names are not cached: the assembly holding them may be loaded later.
            if (type != null) ResolvedNames[typeName] = type;
            return type;
        }

        /// <summary>
        /// Concrete classes assignable to T in the assemblies loaded now.
        /// </summary>
        public static List<Type> ResolveAssignableFrom<T>()
        {
            return FindConcreteTypes(typeof(T), AppDomain.CurrentDomain.GetAssemblies()).ToList();
        }

        /// <summary>
        /// Concrete classes assignable to T in the assemblies next to the application, loading
        /// those that reference T's assembly and are not loaded yet.
        /// </summary>
        public static IEnumerable<Type> FindTypesInAssemblies<T>()
        {
            return AssemblyScans.GetOrAdd(typeof(T), t => FindConcreteTypes(t, ApplicationAssemblies(t.Assembly)).ToList());
        }

        internal static IEnumerable<Type> FindConcreteTypes(Type baseType, IEnumerable<Assembly> assemblies)
        {
            return assemblies
                .Where(a => !a.IsDynamic)
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && baseType.IsAssignableFrom(t) && t != baseType)
                .Distinct();
        }

        private static IEnumerable<Assembly> ApplicationAssemblies(Assembly required)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            var result = new List<Assembly> { required };
            var requiredName = required.GetName().Name;

            foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    var assembly = loaded.FirstOrDefault(a => AssemblyName.ReferenceMatchesDefinition(a.GetName(), name)) ?? Assembly.Load(name);
                    if (assembly != required && assembly.GetReferencedAssemblies().Any(r => r.Name == requiredName))
                    {
                        result.Add(assembly);
                    }
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException || ex is FileNotFoundException)
                {
                    // Native libraries and assemblies that cannot load here are skipped.
                }
            }

            return result.Distinct();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
