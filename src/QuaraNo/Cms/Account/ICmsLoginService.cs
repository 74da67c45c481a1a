using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Account
{
    public interface ICmsLoginService
    {
        /// <summary>
        /// Checks login, password, lockout, the TOTP code and a forced password change. Fills
        /// model.Validation: the Account on success, else the State and the FormId to go on with.
        /// </summary>
        bool ValidateSignIn(CmsRequestContext requestContext, SignInModel model);

        /// <summary>
        /// With the session's refresh token: new tokens and a moved-on expiry.
        /// </summary>
        bool SessionRefresh(CmsRequestContext requestContext, SignInRefreshExpireModel model);

        /// <summary>
        /// Sets the new password of a reset link (model.Key) opened in this session.
        /// </summary>
        bool ValidatePasswordChange(CmsRequestContext requestContext, SignInModel model);

        iAccountModel GetAccountForRequestPassword(CmsRequestContext requestContext, string email);

        void OnLoginSucces(CmsRequestContext requestContext);
    }
}
