using MySqlConnector;

namespace QuaraNo.Orm.Entities
{
    /// <summary>Hands out the connections of the entity store.</summary>
    public interface IEntityProviderHandler
    {
        EntityProviderHandlerSettings Settings { get; }

        /// <summary>A new, not yet opened connection.</summary>
        MySqlConnection CreateConnection();
    }
}
