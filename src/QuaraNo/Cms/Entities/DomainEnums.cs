namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// The role of a domain.
    /// </summary>
    public enum DomainRole
    {
        Master = 1,
        Primary = 2,
        Frontend = 3,
        Staging = 4,
        Redirect = 5,
    }

    /// <summary>
    /// The protocols a domain is served on.
    /// </summary>
    [Flags]
    public enum DomainProtocols
    {
        Http = 1,
        Https = 2,
    }
}
