/*
 * Decides each sign-in step and reports the outcome through SignInModel.Validation, which every
 * call replaces with a new object. The result holds a state, the form the client should show next
 * and, on success, the account. ValidateSignIn checks login, lockout, password, TOTP code and a
 * required password change in that order. It uses CmsAccountHelper for lookups and counters and
 * AccountPasswordHelper for hashes. ValidatePasswordChange finishes a reset tied to the current
 * session and an activity entry, and SessionRefresh renews tokens when the refresh token matches.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Session;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// The sign-in rules: an active account with this login and password, not locked out by
    /// failed attempts, then the TOTP code when 2FA is set up, then a new password when one is
    /// required. Wrong passwords and codes are counted.
    /// </summary>
    public class CmsLoginService : ICmsLoginService
    {
        /// <summary>
        /// The sign-in forms (tabs) a failed step sends the client to.
        /// </summary>
        public const string FormId2Fa = "2fa";
        public const string FormIdChangePassword = "ChangePasswordForm";

        public readonly CmsAccountHelper CmsAccountHelper;
        public readonly AccountPasswordHelper AccountPasswordHelper;

        public CmsLoginService(CmsAccountHelper cmsAccountHelper, AccountPasswordHelper accountPasswordHelper)
        {
            CmsAccountHelper = cmsAccountHelper;
            AccountPasswordHelper = accountPasswordHelper;
        }

        public virtual bool ValidateSignIn(CmsRequestContext requestContext, SignInModel model)
        {
            var validation = model.Validation = new SignInModel.SignInValidation();
            // A session that already has an account is refused before any database work.
            if (requestContext.Session?.HasAccount() == true)
                return Fail(validation, SignInState.AllReadyAuthenticated);

            using (var entityHelper = EntityHelper.Create())
            {
                var entity = CmsAccountHelper.FetchByLogin(entityHelper, model.Email);
                // An unknown login and an inactive account give the same state as a wrong
                // password, so the response does not reveal which one applies.
                if (entity == null || entity.IsActive != true)
                    return Fail(validation, SignInState.InvalidLoginOrPassword);

                // Checked before the password, so while the account is locked even the correct
                // password is refused and no further failures are counted.
                if (CmsAccountHelper.IsLockedOut(entity))
                    return Fail(validation, SignInState.AccountIsOutOfAccessPeriod);

                // A null or malformed stored hash simply fails verification and is counted as a
                // failure.
                if (!AccountPasswordHelper.VerifyPassword(model.Password, entity.PasswordHash))
                {
                    CmsAccountHelper.AddFailedCounter(entityHelper, entity);
                    return Fail(validation, SignInState.InvalidLoginOrPassword);
                }

                if (!string.IsNullOrEmpty(entity.Secret2Fa))
                {
                    if (string.IsNullOrEmpty(model.Totp))
                        return Fail(validation, SignInState.RequiresTotp, FormId2Fa);

                    if (!new Login2FaHelper(entity.Secret2Fa).Verification(model.Totp))
                    {
                        // A wrong code counts against the same counter as a wrong password.
                        CmsAccountHelper.AddFailedCounter(entityHelper, entity);
                        return Fail(validation, SignInState.WrongTotp);
                    }
                }

                var account = CmsAccountHelper.GetAccount(entityHelper, entity);
                if (entity.PasswordChangeRequired == true)
                {
                    // A required change is only handled after the password and any code are
                    // correct. When neither PW1 nor PW2 is given, the client is asked for them.
                    if (string.IsNullOrEmpty(model.PW1) && string.IsNullOrEmpty(model.PW2))
                    {
                        validation.Error = requestContext.CmsMessages("signin-requires-passwordchange");
                        return Fail(validation, SignInState.RequiresPasswordChange, FormIdChangePassword);
                    }
                    // SetPassword stores the hash and clears PasswordChangeRequired in the
                    // database.
                    if (!ValidateNewPassword(validation, model) || !CmsAccountHelper.SetPassword(entityHelper, account, model.PW1))
                        return false;
                }

                // The model was built before the password change, so its PasswordChangeRequired
                // still shows the earlier value.
                validation.Account = account;
                return true;
            }
        }

        public virtual bool SessionRefresh(CmsRequestContext requestContext, SignInRefreshExpireModel model)
        {
            var session = requestContext.Session;
            // Refused when the session has no account or when either token is missing.
            if (session?.HasAccount() != true || string.IsNullOrEmpty(model?.rt) || string.IsNullOrEmpty(session.RefreshToken))
                return false;

            // The UTF-8 bytes are compared in fixed time, and tokens of different lengths simply
            // fail.
            if (!CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(model.rt), Encoding.UTF8.GetBytes(session.RefreshToken)))
                return false;

            // New tokens are issued only after a match.
            session.RenewTokens();
            return true;
        }

        public virtual bool ValidatePasswordChange(CmsRequestContext requestContext, SignInModel model)
        {
            var validation = model.Validation = new SignInModel.SignInValidation();
            var key = model.Key;
            var session = requestContext.Session;
            // The key must name an account and an activity and must have been issued for this same
            // session; a key from another session is refused.
            if (key?.FkAccount == null || key.FkActivity == null || session?.HasSession() != true || key.FkSession != session.SessionId)
                return Fail(validation, SignInState.NoAccountRelatedWithSession);

            // The password rules are checked before any database access.
            if (!ValidateNewPassword(validation, model))
                return false;

            using (var entityHelper = EntityHelper.Create())
            {
                // The reset activity must belong to the account of the key.
                var stream = entityHelper.FetchEntity<ActivityStreamEntity>(ActivityStreamFields.Id == key.FkActivity.Value);
                // For example, a key with FkAccount 7 and an activity entry whose FkAccount is 8
                // finds no account.
                var account = stream?.FkAccount == key.FkAccount ? CmsAccountHelper.GetAccount(entityHelper, key.FkAccount.Value) : null;
                if (account == null || account.IsActive != true)
                    return Fail(validation, SignInState.NoAccountRelatedWithSession);

                // The rules already passed above, so false here means no row was updated.
                if (!CmsAccountHelper.SetPassword(entityHelper, account, model.PW1))
                    return Fail(validation, SignInState.ErrorPasswordValidationRequirementsNotMet);

                // Clearing the counter lifts a lockout, so the new password works right away.
                CmsAccountHelper.ResetFailedCounter(entityHelper, account);
                validation.Account = account;
                return true;
            }
        }

        public virtual iAccountModel GetAccountForRequestPassword(CmsRequestContext requestContext, string email)
        {
            email = email?.Trim();
            if (string.IsNullOrEmpty(email))
                return null;

            using (var entityHelper = EntityHelper.Create())
            {
                var entity = entityHelper.FetchEntity<AccountEntity>(AccountFields.Email == email);
                // Goes through GetAccountById, so an account bound only to other domains gives
                // null for this domain. Inactive accounts are still returned.
                return entity == null ? null : CmsAccountHelper.GetAccountById(entityHelper, requestContext.Domain, entity.Id);
            }
        }

        /// <summary>
        /// After the account is attached: the new session counts from now.
        /// </summary>
        public virtual void OnLoginSucces(CmsRequestContext requestContext)
        {
            requestContext.Session?.Update();
        }

        protected virtual bool ValidateNewPassword(SignInModel.SignInValidation validation, SignInModel model)
        {
            // Compared before the rules, so two different passwords report a mismatch even when
            // both would be too short.
            if (model.PW1 != model.PW2)
                return Fail(validation, SignInState.ErrorPasswordValidationNotMatch);
            if (AccountPasswordHelper.ValidatePasswordRequirements(model.PW1) != PasswordValidation.Ok)
                return Fail(validation, SignInState.ErrorPasswordValidationRequirementsNotMet);
            return true;
        }

        /// <summary>
        /// Always returns false, so callers can write `return Fail(...)`.
        /// </summary>
        protected static bool Fail(SignInModel.SignInValidation validation, SignInState state, string formId = null)
        {
            validation.State = state;
            validation.FormId = formId;
            return false;
        }
    }
}
