/*
 * Outcome of an access check: allowed, not signed in, or signed in but not authorized.
 */
namespace QuaraNo.Cms.Controllers.Attributes
{
    public enum EnumAccessAllowed
    {
        Allowed,
        NotSignedIn,
        NotAuthorized,
    }
}
