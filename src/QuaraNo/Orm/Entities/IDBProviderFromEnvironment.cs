namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// A provider type that can take its connection settings from the environment; true when it
    /// changed them.
    /// </summary>
    public interface IDBProviderFromEnvironment
    {
        bool UpdateSettingsFromEnvironment(EntityProviderHandlerSettings settings);
    }
}
