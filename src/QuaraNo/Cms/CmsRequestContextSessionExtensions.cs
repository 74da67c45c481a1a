using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Cookies.AcceptCookie;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Session, authorization and cookie-consent state of the request.
    /// </summary>
    public static class CmsRequestContextSessionExtensions
    {
        /// <summary>
        /// A live (not expired) session exists for this request.
        /// </summary>
        public static bool HasSession(this CmsRequestContext requestContext)
        {
            return requestContext?.Session?.HasSession() == true;
        }

        /// <summary>
        /// The "rv" token of the session, sent back with every validated request.
        /// </summary>
        public static string SessionRequestValidator(this CmsRequestContext requestContext)
        {
            return requestContext?.Session?.RequestToken;
        }

        /// <summary>
        /// The "rt" token of the session, for LoginRefresh.
        /// </summary>
        public static string SessionRequestRefreshToken(this CmsRequestContext requestContext)
        {
            return requestContext?.Session?.RefreshToken;
        }

        /// <summary>
        /// The authorizations and roles of the request's account (read once per account and
        /// request).
        /// </summary>
        public static CmsAuthorizationContext AuthorizationContext(this CmsRequestContext requestContext)
        {
            var context = requestContext.Storage<CmsAuthorizationContext>();
            if (context == null || context.FkAccount != requestContext.Account?.Id)
                context = requestContext.Storage(new CmsAuthorizationContext(requestContext));
            return context;
        }

        public static bool IsAuthorized(this CmsRequestContext requestContext, CmsAuthorizationRoles role)
        {
            return requestContext?.Account != null && requestContext.AuthorizationContext().HasRole(role);
        }

        /// <summary>
        /// True when the account has any of the roles.
        /// </summary>
        public static bool IsAuthorized(this CmsRequestContext requestContext, IEnumerable<CmsAuthorizationRoles> roles)
        {
            return roles != null && roles.Any(r => requestContext.IsAuthorized(r));
        }

        /// <summary>
        /// True when the account holds the authorization with this label.
        /// </summary>
        public static bool IsAuthorized(this CmsRequestContext requestContext, string authorizationLabel)
        {
            return requestContext?.Account != null && requestContext.AuthorizationContext().HasAuthorization(authorizationLabel);
        }

        public static bool IsAdmin(this CmsRequestContext requestContext)
        {
            return requestContext.IsAuthorized(CmsAuthorizationRoles.Admin);
        }

        /// <summary>
        /// The visitor's cookie choices (defaults when none were made).
        /// </summary>
        public static CmsAcceptCookieModel CookieSettings(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<ICmsAcceptCookieService>()?.GetCurrent(requestContext) ?? new CmsAcceptCookieModel();
        }

        /// <summary>
        /// The visitor has made a cookie choice.
        /// </summary>
        public static bool HasAcceptCookie(this CmsRequestContext requestContext)
        {
            return requestContext.CookieSettings().Set;
        }
    }
}
