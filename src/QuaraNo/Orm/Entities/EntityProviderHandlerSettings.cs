namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Where the entities are stored: a MariaDB/MySQL connection string, the provider type name
    /// used when the settings come from the environment, and whether they do.
    /// </summary>
    public class EntityProviderHandlerSettings
    {
        public string ConnectionString { get; set; }

        public string EntityDataProviderType { get; set; }

        public bool UseEnvironment { get; set; }
    }
}
