/*
 * Overlays parts of the configured connection string with environment variables, changing only the
 * parts whose variable is set, and writes the result back into the settings.
 */
using MySqlConnector;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// The MariaDB/MySQL provider named by "EntityDataProviderType"
    /// ("QuaraNo.Orm.Entities.MySqlEntityDataProvider"). From the environment it takes
    /// MYSQL_HOST, MYSQL_PORT, MYSQL_DATABASE, MYSQL_USER and MYSQL_PASSWORD over the configured
    /// connection string.
    /// </summary>
    public class MySqlEntityDataProvider : IDBProviderFromEnvironment
    {
        public bool UpdateSettingsFromEnvironment(EntityProviderHandlerSettings settings)
        {
            var builder = new MySqlConnectionStringBuilder(settings.ConnectionString ?? string.Empty);
            var changed = false;

            var host = Environment.GetEnvironmentVariable("MYSQL_HOST");
            if (!string.IsNullOrEmpty(host)) { builder.Server = host; changed = true; }
            var port = Environment.GetEnvironmentVariable("MYSQL_PORT");
            // A port that does not parse as an unsigned number, such as "abc", is ignored.
            if (uint.TryParse(port, out var portNumber)) { builder.Port = portNumber; changed = true; }
            var database = Environment.GetEnvironmentVariable("MYSQL_DATABASE");
            if (!string.IsNullOrEmpty(database)) { builder.Database = database; changed = true; }
            var user = Environment.GetEnvironmentVariable("MYSQL_USER");
            if (!string.IsNullOrEmpty(user)) { builder.UserID = user; changed = true; }
            var password = Environment.GetEnvironmentVariable("MYSQL_PASSWORD");
            // The password is applied even when empty, so a set but empty variable clears a
            // configured password; the other variables need non-empty values.
            if (password != null) { builder.Password = password; changed = true; }

            // The settings are rewritten only when something changed, and the return value tells
            // the caller whether that happened.
            if (changed)
                settings.ConnectionString = builder.ConnectionString;
            return changed;
        }
    }
}
