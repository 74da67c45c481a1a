using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Controllers.Attributes
{
    /// <summary>
    /// Base of the filters that decide whether the request may run the action. A refused request
    /// throws NotSignedInException (no account; SessionExpiredException when the account's session
    /// expired) or NotAuthorizedException. Runs after the session validator.
    /// </summary>
    public class CmsAuthorizationActionFilterAttribute : ActionFilterAttribute
    {
        public CmsAuthorizationActionFilterAttribute()
        {
            Order = -2000;
        }

        /// <summary>
        /// Allowed unless a subclass has a rule.
        /// </summary>
        public virtual AuthorizationValidation IsAuthorized(CmsRequestContext requestContext)
        {
            return AuthorizationValidation.Allowed;
        }

        /// <summary>
        /// Allowed when the account holds the authorization (directly or through one that
        /// includes it).
        /// </summary>
        public AuthorizationValidation IsAuthorized(CmsRequestContext requestContext, uint fkAuthorization)
        {
            if (requestContext?.Account == null)
                return AuthorizationValidation.NotSignedIn;
            return requestContext.AuthorizationContext().HasAuthorization(fkAuthorization) ? AuthorizationValidation.Allowed : AuthorizationValidation.NotAuthorized;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (!AppliesTo(context))
                return;

            var requestContext = context.HttpContext.RequestServices.GetService<CmsRequestContext>();
            var validation = IsAuthorized(requestContext);
            if (validation.Access == EnumAccessAllowed.Allowed)
                return;

            if (validation.Access == EnumAccessAllowed.NotSignedIn)
                requestContext?.Session?.ValidateNotExpired();
            throw validation.CreateException();
        }

        /// <summary>
        /// Whether this filter instance decides for the action.
        /// </summary>
        protected virtual bool AppliesTo(ActionExecutingContext context)
        {
            return true;
        }
    }
}
