using System.Reflection;
using Microsoft.Extensions.Logging;
using MySqlConnector;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// The MariaDB/MySQL store of the entities. RegisterGlobal makes it the one
    /// EntityHelper.Create() uses; CreateSchema creates the tables and indexes of every XxxFields
    /// class that are missing.
    /// </summary>
    public class EntityProviderHandler : IEntityProviderHandler
    {
        private static IEntityProviderHandler _global;

        public EntityProviderHandler(EntityProviderHandlerSettings settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public EntityProviderHandlerSettings Settings { get; }

        public ILogger Logger { get; set; }

        /// <summary>The provider EntityHelper.Create() uses.</summary>
        internal static IEntityProviderHandler Global => _global;

        public IEntityProviderHandler RegisterGlobal()
        {
            _global = this;
            return this;
        }

        public MySqlConnection CreateConnection()
        {
            var builder = new MySqlConnectionStringBuilder(Settings.ConnectionString ?? string.Empty)
            {
                // Dates such as 0000-00-00 read as DateTime.MinValue instead of throwing.
                ConvertZeroDateTime = true,
            };
            return new MySqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// Finds a type by its (assembly-)qualified or full name, or its plain name, in the loaded
        /// assemblies; null when there is none.
        /// </summary>
        public static Type GetType(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
                return null;
            var type = Type.GetType(typeName, false);
            if (type != null)
                return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName, false);
                if (type != null)
                    return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                type = types.FirstOrDefault(t => t.Name == typeName);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Creates the missing tables and indexes of every XxxFields class (EntityFieldsBase
        /// subclass) in the given assemblies, or in all loaded assemblies when none are given, on
        /// the given provider or the global one. Creates the database when it does not exist.
        /// </summary>
        public static void CreateSchema(IEntityProviderHandler provider = null, params Assembly[] assemblies)
        {
            provider ??= Global ?? throw new InvalidOperationException("No entity provider registered");
            EntitySchemaBuilder.CreateSchema(provider, assemblies == null || assemblies.Length == 0 ? AppDomain.CurrentDomain.GetAssemblies() : assemblies);
        }
    }
}
