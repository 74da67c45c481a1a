/*
 * Default routes and view paths for the error page, portal, nodes, layout, login and password
 * screens. Each is virtual and settable, so an application can change it by subclassing or by
 * assigning. The login override can also be set per domain.
 */
namespace QuaraNo.Cms
{
    public class CmsDefaultViews : ICmsViewHelperDefaults
    {
        public virtual string ErrorPage { get; set; } = "/CmsError/Handler";
        public virtual string HomePath { get; set; } = "~/";
        public virtual string DefaultNodeView { get; set; } = "~/Portal/Views/CmsViewNodes/Node.cshtml";
        public virtual string DefaultPortalPath { get; set; } = "~/Cms";
        public virtual string DefaultPortalView { get; set; } = "~/Portal/Views/Cms/Portal.cshtml";
        public virtual string DefaultCmsLayout { get; set; } = "~/Portal/Views/Cms/Layout/DefaultCmsLayout.cshtml";

        public virtual string LoginView { get; set; } = "~/Portal/Views/Login/Login.cshtml";
        /// <summary>
        /// No default: null means no override view unless the domain supplies one.
        /// </summary>
        public virtual string LoginViewOverride { get; set; }
        public virtual string LoginRedirect { get; set; }
        public virtual string LoginRestorePath { get; set; } = "~/Login/LoginExpired";

        public virtual string RequestPasswordView { get; set; } = "~/Portal/Views/Login/RequestPassword.cshtml";
        public virtual string RequestPasswordMailView { get; set; } = "~/Portal/Views/Login/Mail/RequestPasswordMail.cshtml";
        public virtual string PasswordChangeRequestView { get; set; } = "~/Portal/Views/Login/ChangePassword.cshtml";
        public virtual string SessionExpireView { get; set; } = "~/Portal/Views/Login/SessionExpire.cshtml";

        /// <summary>
        /// The domain's own override wins. An empty value there counts as unset and falls back to
        /// the application-wide one, which may be null. A null context also falls back.
        /// </summary>
        public virtual string GetLoginOverrideView(CmsRequestContext requestContext)
        {
            var domainView = requestContext?.Domain?.LoginViewOverride;

            return string.IsNullOrEmpty(domainView) ? LoginViewOverride : domainView;
        }
    }
}
