namespace QuaraNo.Cms.Authentication
{
    /// <summary>
    /// Roles an authorization grants (stored as domain_authorization_roles.fk_role). Administrator
    /// passes every role check; the signed-in roles pass for every account. Names that mean the
    /// same role share its value.
    /// </summary>
    public enum CmsAuthorizationRoles
    {
        /// <summary>
        /// Any signed-in account.
        /// </summary>
        Authenticated = 0,
        LOGGED_IN = Authenticated,
        Login = Authenticated,
        AUTHORIZED = Authenticated,

        /// <summary>
        /// Full administrator of the domain (AccountRole.DOMAIN_ADMINISTRATOR).
        /// </summary>
        Administrator = 1,
        FullAdministrator = Administrator,
        Super = Administrator,
        SuperUser = Administrator,

        Admin = 2,
        AccountManager = 3,
        Developer = 4,
        Application = 5,

        /// <summary>
        /// Back-office editing and its API (AccountRole.LIMITED_ADJUST).
        /// </summary>
        Backoffice = 7,
    }
}
