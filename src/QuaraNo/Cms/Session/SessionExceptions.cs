using QuaraNo.Cms.Common;
using QuaraNo.Common;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// The session of a signed-in account passed its timeout (401). Before it is thrown a
    /// SessionExpiredRestoreActivity is put in the request storage, so the answer can offer a
    /// restore.
    /// </summary>
    public class SessionExpiredException : CmsExceptionBase
    {
        public SessionExpiredException()
            : base(HttpStatusCodes.Status401Unauthorized, "Session expired")
        {
            LocalizationKey = "ErrorSessionExpired";
        }
    }

    /// <summary>
    /// The request has no session, or its "rv" token does not match the session (401).
    /// </summary>
    public class InvalidSessionException : CmsExceptionBase
    {
        public InvalidSessionException()
            : base(HttpStatusCodes.Status401Unauthorized, "Invalid session")
        {
            LocalizationKey = "ErrorSessionValidationMismatch";
        }
    }

    /// <summary>
    /// The action needs a signed-in account and there is none (401).
    /// </summary>
    public class NotSignedInException : CmsExceptionBase
    {
        public NotSignedInException()
            : base(HttpStatusCodes.Status401Unauthorized, "Not signed in")
        {
            LocalizationKey = "ErrorNotAuthorizedException";
        }
    }
}
