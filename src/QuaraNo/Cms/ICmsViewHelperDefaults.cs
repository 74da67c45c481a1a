namespace QuaraNo.Cms
{
    /// <summary>
    /// The paths of the default views and pages.
    /// </summary>
    public interface ICmsViewHelperDefaults
    {
        /// <summary>
        /// App path of the error page; errors and error statuses are re-executed there.
        /// </summary>
        string ErrorPage { get; }
        string HomePath { get; }
        string DefaultNodeView { get; }
        string DefaultPortalPath { get; }
        string DefaultPortalView { get; }
        string DefaultCmsLayout { get; }

        string LoginView { get; }
        string LoginViewOverride { get; }
        string LoginRedirect { get; }
        string LoginRestorePath { get; }

        string RequestPasswordView { get; }
        string RequestPasswordMailView { get; }
        string PasswordChangeRequestView { get; }
        string SessionExpireView { get; }

        /// <summary>
        /// The login view set for the request's domain or for the application; null or empty means
        /// the built-in login view.
        /// </summary>
        string GetLoginOverrideView(CmsRequestContext requestContext);
    }
}
