using System.Security.Cryptography;
using System.Text;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// Scoped: compares the "rv" token header of the request with the session's token.
    /// </summary>
    public class SessionRequestValidationContextService : ISessionRequestValidationContextService
    {
        public readonly CmsRequestContext RequestContext;

        public SessionRequestValidationContextService(CmsRequestContext requestContext)
        {
            RequestContext = requestContext;
        }

        public virtual bool? Validate()
        {
            var session = RequestContext.Session;
            if (session?.SessionId == null)
                return null;
            if (!session.HasSession())
                return false;
            // Tokens protect what a signed-in account may do; an anonymous session has nothing
            // to protect yet.
            if (!session.HasAccount())
                return true;

            var sent = session.HttpContext?.Request.Headers[CmsEntitySession.RequestTokenHeader].ToString();
            var token = session.RequestToken;
            if (string.IsNullOrEmpty(sent) || string.IsNullOrEmpty(token))
                return false;

            return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(sent), Encoding.UTF8.GetBytes(token));
        }
    }
}
