using QuaraNo.Common;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// The requested page or item does not exist (404).
    /// </summary>
    public class PageNotFoundException : CmsExceptionBase
    {
        public PageNotFoundException()
            : base(HttpStatusCodes.Status404NotFound, "Page not found")
        {
        }
    }

    /// <summary>
    /// The account (or the anonymous visitor) may not use this page (401). The error page shows
    /// the login view to anonymous visitors.
    /// </summary>
    public class NotAuthorizedException : CmsExceptionBase
    {
        public NotAuthorizedException()
            : base(HttpStatusCodes.Status401Unauthorized, "Not authorized")
        {
        }
    }

    /// <summary>
    /// The action is refused for this account whatever its sign-in (403).
    /// </summary>
    public class ForbiddenException : CmsExceptionBase
    {
        public ForbiddenException()
            : base(HttpStatusCodes.Status403Forbidden, "Forbidden")
        {
        }
    }

    /// <summary>
    /// The request misses data or carries data that does not fit (400).
    /// </summary>
    public class InvalidRequestException : CmsExceptionBase
    {
        public InvalidRequestException()
            : base(HttpStatusCodes.BadRequest, "Invalid request")
        {
        }

        public InvalidRequestException(string message)
            : base(HttpStatusCodes.BadRequest, message)
        {
        }
    }
}
