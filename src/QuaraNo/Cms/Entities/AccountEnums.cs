namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// Where an account comes from. Default accounts (such as the system account) are left out
    /// of the account overview.
    /// </summary>
    public enum eAccountOrigin
    {
        Default = 0,
        INTERNAL = 1,
    }

    /// <summary>
    /// Role ids stored in domain_authorization_roles.fk_role; the same numbers as the matching
    /// CmsAuthorizationRoles.
    /// </summary>
    public enum AccountRole
    {
        DOMAIN_ADMINISTRATOR = 1,
        LIMITED_ADJUST = 7,
    }

    /// <summary>
    /// The kind of an authorization. ROLE is the older spelling of IsDomainRole.
    /// </summary>
    public enum AuthorizationType
    {
        Frontend = 1,
        Backend = 2,
        IsDomainRole = 3,
        Page = 4,

        ROLE = IsDomainRole,
    }
}
