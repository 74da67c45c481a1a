using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// The request must come with a live session and, for a signed-in session, with its "rv"
    /// token. An expired session of an account raises SessionExpiredException (with a restore
    /// activity in the request storage); anything else that does not match InvalidSessionException.
    /// Runs before the authorization filters.
    /// </summary>
    public class SessionRequestValidatorAttribute : ActionFilterAttribute
    {
        public SessionRequestValidatorAttribute()
        {
            Order = -3000;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var requestContext = context.HttpContext.RequestServices.GetService<CmsRequestContext>();
            var session = requestContext?.Session;
            if (session?.SessionId == null)
                throw new InvalidSessionException();

            session.ValidateNotExpired();

            if (requestContext.GetService<ISessionRequestValidationContextService>()?.Validate() != true)
                throw new InvalidSessionException();
        }
    }
}
