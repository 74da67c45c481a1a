namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// The kind of a tracked change. The code names the three values in several ways; every
    /// spelling is an alias, so each producer's change reaches the handlers that switch on
    /// Create, Update and Delete.
    /// </summary>
    public enum TypeOfMutation
    {
        Create = 1,
        Update = 2,
        Delete = 3,

        Created = Create,
        Add = Create,
        InsertEntity = Create,
        ModelCreate = Create,

        Updated = Update,
        UpdateEntity = Update,
        ModelChange = Update,

        Deleted = Delete,
    }
}
