using System.Linq;
using Microsoft.AspNetCore.Mvc.Filters;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers.Attributes;

namespace QuaraNo.Cms.Controllers
{
    /// <summary>
    /// Who may run the action: anyone (false), any signed-in account (true), an account with any
    /// of the roles, or with the authorization of that label. The attribute on the action
    /// replaces the one on the controller.
    /// </summary>
    public class AuthorizationRequiredAttribute : CmsAuthorizationActionFilterAttribute
    {
        public AuthorizationRequiredAttribute(bool required)
        {
            Required = required;
            Roles = required ? new[] { CmsAuthorizationRoles.Authenticated } : new CmsAuthorizationRoles[0];
        }

        public AuthorizationRequiredAttribute(params CmsAuthorizationRoles[] roles)
        {
            Required = true;
            Roles = roles ?? new CmsAuthorizationRoles[0];
        }

        public AuthorizationRequiredAttribute(string authorizationLabel)
        {
            Required = true;
            AuthorizationLabel = authorizationLabel;
            Roles = new CmsAuthorizationRoles[0];
        }

        public bool Required { get; }
        public CmsAuthorizationRoles[] Roles { get; }
        public string AuthorizationLabel { get; }

        /// <summary>
        /// The first role asked for; null when none is.
        /// </summary>
        public CmsAuthorizationRoles? Role => Roles.Length > 0 ? Roles[0] : null;

        public override AuthorizationValidation IsAuthorized(CmsRequestContext requestContext)
        {
            if (!Required)
                return AuthorizationValidation.Allowed;
            if (requestContext?.Account == null)
                return AuthorizationValidation.NotSignedIn;

            var allowed = AuthorizationLabel != null
                ? requestContext.IsAuthorized(AuthorizationLabel)
                : Roles.Length == 0 || requestContext.IsAuthorized(Roles);
            return allowed ? AuthorizationValidation.Allowed : AuthorizationValidation.NotAuthorized;
        }

        /// <summary>
        /// Only the innermost (action over controller) AuthorizationRequired decides.
        /// </summary>
        protected override bool AppliesTo(ActionExecutingContext context)
        {
            return context.Filters.OfType<AuthorizationRequiredAttribute>().LastOrDefault() == this;
        }
    }
}
