/*
 * Serves the portal's login pages and their AJAX endpoints: the sign-in form, sign-in (including
 * second factor and forced password change), session refresh and restore, sign-out, and password
 * reset by e-mailed link. Sign-in posts go through requestValidator first and then
 * HandleSignInChain. HandleSignInChain asks the login service to validate the model and, on
 * success, runs OnSignInAccount and returns fresh rv/rt tokens. The reset path creates a
 * RequestPasswordChangeActivity and mails its encrypted key as a link to ChangePassword.
 * RequestPasswordChangeHandler later validates the new password and marks that activity used.
 * Shared state lives in the request context's session and in activity records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc;

using QuaraNo.Cms;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Logging;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Smtp;
using QuaraNo.Common;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Mail;
using QuaraNo.Common.Validation;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.Portal.Common.Activities;
using QuaraNo.Cms.Portal.Mail;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Every action except SignOut is marked AuthorizationRequired(false), so anonymous visitors
    /// reach them. Most actions and the sign-in hooks are virtual, so a derived controller can swap
    /// views or extend behaviour.
    /// </summary>
    public class LoginController : CmsControllerBase
    {
        #region fields
        public readonly ICmsLoginService CmsLoginService;
        public readonly CmsAccountHelper CmsAccountHelper;
        public readonly AccountPasswordHelper AccountPasswordHelper;
        public readonly ICmsActivitiesService CmsActivitiesService;
        public const string LoginFailedCategory = "LoginFailed";
        #endregion

        /// <summary>
        /// The constructor runs per request, so the domain layout and the no-index, no-cache,
        /// no-tracking and no-social-media flags are in place before any action executes.
        /// </summary>
        public LoginController(CmsRequestContext requestContext,
            ICmsLoginService cmsLoginService,
            CmsAccountHelper cmsAccountHelper,
            AccountPasswordHelper accountPasswordHelper,
            ICmsActivitiesService cmsActivitiesService)
            : base(requestContext)
        {
            this.CmsLoginService = cmsLoginService;
            this.CmsAccountHelper = cmsAccountHelper;
            this.AccountPasswordHelper = accountPasswordHelper;
            this.CmsActivitiesService = cmsActivitiesService;

            RequestContext.SetViewHelperLayoutByDomain();
            var viewHelper = requestContext.ViewHelper();
            viewHelper.DisableIndexing = true; //don't index
            viewHelper.DisableCaching = true;  //don't cache
            viewHelper.DisableTracking = true;
            viewHelper.DisableSocialMedia = true;
        }

        [AuthorizationRequired(false)]
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public virtual IActionResult Index()
        {
            // Signed-in visitors go to the first non-null of the domain's LoginRedirect, the
            // default LoginRedirect and the default portal path; everyone else is sent to the
            // Login action.
            if (RequestContext.Session.HasAccount())
                return Redirect(Url.Content(RequestContext.Domain.LoginRedirect ?? DefaultViews.LoginRedirect ?? DefaultViews.DefaultPortalPath));
            return RedirectToAction("Login");
        }

        [AuthorizationRequired(false)]
        [PortalNode(Name = "Login", Tabgroup = "login", Order = 1, Icon = FancyButtonIcon.Login, Hide=true)]
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public virtual IActionResult Login()
        {
            // Unlike Index, this chain ends with "~/" as the last resort when no redirect is
            // configured.
            if (RequestContext.Session.HasAccount())
                return Redirect(Url.Content(RequestContext.Domain.LoginRedirect ?? DefaultViews.LoginRedirect ?? DefaultViews.DefaultPortalPath ?? "~/"));

            // A session is started before the form renders, so the sign-in post that follows
            // arrives within an existing session.
            RequestContext.Session.SetSession();

            var viewHelper = RequestContext.ViewHelper();
            viewHelper.DisableTracking = true;
            viewHelper.DisableSocialMedia = true;

            // A non-empty override view from the request context wins; otherwise the built-in
            // Login view is rendered.
            var loginOverrideView = DefaultViews.GetLoginOverrideView(RequestContext);
            if (string.IsNullOrEmpty(loginOverrideView))
                return View("~/Portal/Views/Login/Login.cshtml");
            return View(loginOverrideView);
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual IActionResult LoginRefresh([FromBody] SignInRefreshExpireModel model)
        {
            var response = CreateResponse();
            // The assignment inside the condition stores the refresh outcome in Succes. New rv and
            // rt tokens are returned and the redirect is cleared only on success; otherwise the
            // response goes out as CreateResponse built it.
            if (response.Succes = CmsLoginService.SessionRefresh(RequestContext, model))
            {
                response.Data = new SessionLoginRefreshModel
                {
                    rv = RequestContext.SessionRequestValidator(),
                    rt = RequestContext.SessionRequestRefreshToken()
                };
                response.Redirect = null;
            }
            return Json(response);
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual JsonResult LoginExpired([FromBody] SignInExpiredModel model)
        {
            var response = CreateResponse();

            QuaraNo.Cms.Session.SessionExpiredRestoreActivity sessionExpireRestoreActivity = null;
            // Invalid binding returns the field errors before any restore activity is looked up.
            if (!ModelState.IsValid)
            {
                response.SetError(ModelState);
                return Json(response);
            }

            // The restore activity must exist and have a non-zero id. A miss throws
            // NotAuthorizedException instead of returning a JSON error.
            sessionExpireRestoreActivity = model.Restore(RequestContext) ;
            if(sessionExpireRestoreActivity == null)
                throw new NotAuthorizedException();
            if(sessionExpireRestoreActivity.Id == null || sessionExpireRestoreActivity.Id == 0)
                throw new NotAuthorizedException();

            // The timeout is in seconds, default 8*3600 = 28800 (eight hours). Example: an
            // activity created at 09:00 with no setting expires at 17:00, and a request at exactly
            // 17:00 already fails because the test is <=.
            var timeOut = RequestContext.Settings().SessionExpireRestoreTimeout ?? 8*3600;
            if(sessionExpireRestoreActivity.DateCreated.Value.AddSeconds(timeOut) <= DateTime.Now)
            {
                response.Succes = false;
                response.Redirect = Url.Content("~/");
                response.Error = RequestContext.CmsMessages("error_sessionrestore_timeout");
                return Json(response);
            }

            // Credentials are checked before any restore; a failure returns Succes false with no
            // error text or redirect.
            if(!CmsLoginService.ValidateSignIn(RequestContext, model))
            {
                response.Succes = false;
                return Json(response);
            }

            // The restore to the previous session runs only when validation produced an account;
            // without one, the method goes straight on to return tokens.
            if (model.Validation.Account != null)
            {
                if (!sessionExpireRestoreActivity.ValidateExpireWithPreviousAndRestoreToSession(RequestContext, model))
                {
                    response.Succes = false;
                    response.Redirect = Url.Content("~/");
                    response.Error = RequestContext.CmsMessages("error_sessionrestore_failed");
                    return Json(response);
                }
            }

            // The anonymous object carries the same rv/rt pair that SessionLoginRefreshModel
            // carries in the other actions.
            response.Data = new { rv = RequestContext.SessionRequestValidator(), rt = RequestContext.SessionRequestRefreshToken() };
            response.Succes = true;
            response.Redirect = null;
            return Json(response);
        }
        #region sign in logic

        /// <summary>
        /// Maps validation states to localized message keys. Returns null when Validation is null
        /// or the state has no case, which callers take as the cue to rethrow Validation.Ex if one
        /// is set.
        /// </summary>
        protected virtual String GetErrorMessage(SignInModel model)
        {
            if (model.Validation == null)
                return null;
            switch (model.Validation.State)
            {
                case SignInState.AllReadyAuthenticated:
                    return RequestContext.CmsMessages("message_already_signed_in");
                case SignInState.ErrorPasswordValidationRequirementsNotMet:
                    return RequestContext.CmsMessages("ErrorPasswordValidationRequirementsNotMet");
                case SignInState.ErrorPasswordValidationNotMatch:
                    return RequestContext.CmsMessages("ErrorPasswordValidationDontMatch");
                case SignInState.WrongTotp:
                    return RequestContext.CmsMessages("signin-topt-invalid");
                case SignInState.RequiresTotp:
                    return RequestContext.CmsMessages("signin-requires-totp");
                case SignInState.NoAccountRelatedWithSession:
                    return RequestContext.CmsMessages("ErrorNotAuthorizedException");
                case SignInState.AccountIsOutOfAccessPeriod:
                    return RequestContext.CmsMessages("Error_account_lockout_period");
                case SignInState.InvalidLoginOrPassword:
                    return RequestContext.CmsMessages("ErrorLoginPasswordInvalid");
                default:
                    return null;
            }
        }

        protected virtual VerboseResponseResult HandleSignInChain(SignInModel model)
        {
            var response = CreateResponse();
            // ValidateSignIn fills model.Validation (state, account, error, form id, redirect),
            // and both branches below read from it.
            if (!CmsLoginService.ValidateSignIn(RequestContext, model))
            {
                var errorMessage = GetErrorMessage(model);
                // An unmapped state that carries an exception is rethrown, so it surfaces as a
                // server error rather than a 401 with no text.
                if (errorMessage == null && model.Validation.Ex != null)
                    throw model.Validation.Ex;

                // A failed sign-in sets HTTP 401 but still returns the JSON body with the model,
                // the message and the form id chosen by validation.
                Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                response.Data = model;
                response.Succes = false;
                response.Error = errorMessage ?? model.Validation.Error;
                response.FormID = model.Validation.FormId;
            }
            else
            {
                // The account is attached to the session before rv and rt are read, so the
                // returned tokens come from the signed-in session.
                OnSignInAccount(model.Validation.Account);
                response.Succes = true;
                response.Data = new SessionLoginRefreshModel
                {
                    rv = RequestContext.SessionRequestValidator(),
                    rt = RequestContext.SessionRequestRefreshToken()
                };

                // Redirect priority is the validation redirect, then model.Url if it is non-empty
                // and local, then DefaultViews.LoginRedirect, then HomePath. For example, an
                // absolute URL on another host fails IsLocalUrl and falls through to the
                // configured defaults.
                if (model.Validation.Redirect?.Length > 0)
                    response.Redirect = Url.Content(model.Validation.Redirect);
                else if (!String.IsNullOrEmpty(model.Url) && Url.IsLocalUrl(model.Url))
                    response.Redirect = model.Url;
                else //go to default root node
                    response.Redirect = !String.IsNullOrEmpty(DefaultViews.LoginRedirect)
                        ? Url.Content(DefaultViews.LoginRedirect)
                        : Url.Content(DefaultViews.HomePath);
            }
            return response;
        }


        /// <summary>
        /// Returns a failure response to send back as is, or null to let sign-in continue.
        /// </summary>
        protected virtual VerboseResponseResult requestValidator(SignInModel model)
        {
            // An sre that decrypts to a key with a stored activity decides the outcome alone. Past
            // the timeout (default 28800 seconds) it fails with the mismatch message; otherwise it
            // returns null without consulting the session validator. An sre that is missing, fails
            // to decrypt or matches no activity falls through to the session validator.
            var sre = model.sre;
            if(sre != null)
            {
                var sessionExpiredRestoreKeyModel = RequestContext.TryDecrypt<SessionExpiredRestoreKeyModel>(model.sre);
                if(sessionExpiredRestoreKeyModel != null)
                {
                    var sessionExpireRestoreActivity = SessionExpiredRestoreActivity.Fetch(sessionExpiredRestoreKeyModel);
                    if(sessionExpireRestoreActivity != null)
                    {
                        var timeout = RequestContext.Settings().SessionExpireRestoreTimeout ?? 28800;
                        if(sessionExpireRestoreActivity.DateCreated.Value.AddSeconds(timeout) <= DateTime.Now)
                        {
                            var response = CreateResponse();
                            response.Succes = false;
                            response.Error = RequestContext.CmsMessages("ErrorSessionValidationMismatch");
                            return response;
                        }
                        return null;
                    }
                }
            }
            var sessionRequestValidationContextService = RequestContext.GetService<ISessionRequestValidationContextService>();
            var sessionRequestValidation = sessionRequestValidationContextService.Validate();
            // Any result other than true fails with the same mismatch message used for an expired
            // restore key.
            var valid = sessionRequestValidation == true;
            if (!valid)
            {
                var response = CreateResponse();
                response.Succes = false;
                response.Error = RequestContext.CmsMessages("ErrorSessionValidationMismatch");
                return response;
            }

            return null;
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual JsonResult SignInAccount([FromBody] SignInModel model)
        {
            // A missing body is reported as page-not-found rather than as a JSON error.
            if (model == null)
                throw new PageNotFoundException();

            var requestValidation = requestValidator(model);
            if (requestValidation != null) 
                return Json(requestValidation);

            return Json(HandleSignInChain(model));
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual JsonResult SignIn2Fa([FromBody] SignInModel model)
        {
            if (model == null)
                throw new PageNotFoundException();

            // Same pipeline as SignInAccount; ValidateSignIn decides from the model whether states
            // such as RequiresTotp or WrongTotp apply.
            var requestValidation = requestValidator(model);
            if (requestValidation != null)
                return Json(requestValidation);

            return Json(HandleSignInChain(model));
        }

        /// <summary>
        /// Empty hook called by OnSignInAccount once the session holds the account, for derived
        /// controllers to extend a successful sign-in.
        /// </summary>
        protected virtual void OnSignInSucces(iAccountModel account)
        {

        }
        #endregion


        /// <summary>
        /// Reachable both as Login/Logout and Login/SignOut. The session is destroyed only if one
        /// exists, and the visitor always lands on HomePath.
        /// </summary>
        [PortalNode(Name = "Logout", Icon = FancyButtonIcon.Logout, Hide = true)]
        [Route("[controller]/Logout")]
        [Route("[controller]/[action]")]
        public IActionResult SignOut()
        {
            if (RequestContext.Session.HasSession())
                RequestContext.Session.Destroy();

            return Redirect(Url.Content(DefaultViews.HomePath));
        }

        [PortalNode(Name = "Request password", Tabgroup = "login", Order = 2, Icon = FancyButtonIcon.Login, Hide=true)]
        [AuthorizationRequired(false)]
        public virtual IActionResult RequestPassword()
        {
            //ensure we have a session active
            if (!RequestContext.HasSession())
                RequestContext.Session.SetSession();
            // A configured RequestPasswordView replaces the built-in view when it is non-null.
            var view = RequestContext.CmsDefaultViews().RequestPasswordView;
            return View(view ?? "~/Portal/Views/Login/RequestPassword.cshtml");
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdateAttribute]
        [AuthorizationRequired(false)]
        public virtual IActionResult RequestPasswordChange([FromBody] RequestPasswordModel model)
        {
            // The response starts as a failure that points back to Login; only the final else
            // below sets Succes, so every failed check keeps that redirect.
            var response = new VerboseResponseResult
                                 {
                                     Succes = false,
                                     Redirect = Url.Action<LoginController>(c => c.Login())
                                 };
            // Invalid input returns the field errors directly and skips the failure logging
            // further down.
            if (!ModelState.IsValid)
            {
                response.SetError(ModelState);
                return Json(response);
            }
            var failureReason = RequestPasswordChangeFailure.None;
            var smtpProfile = RequestContext.GetService<SmtpProfile>();

            #region check request password
            //check model state
            iAccountModel account;
            RequestPasswordChangeActivity requestPasswordChangeActivity;
            // The else-if chain stops at the first failing step and records its reason. The steps
            // are account lookup by e-mail, active flag, activity creation, SMTP availability, and
            // sending the mail with the activity's encrypted key. An activity is therefore only
            // created for an existing, active account.
            if (!ModelState.IsValid)
                failureReason = RequestPasswordChangeFailure.Captcha;

            //check account
            else if ((account = CmsLoginService.GetAccountForRequestPassword(RequestContext, model.Email)) == null)
                failureReason = RequestPasswordChangeFailure.Processed_invalid_account;

            //check if account is active
            else if (!account.IsActive.GetValueOrDefault())
                failureReason = RequestPasswordChangeFailure.Account_inactive;

            //create request password record
            else if ((requestPasswordChangeActivity = RequestPasswordChangeActivity.CreateActivity(RequestContext, account)) == null)
                failureReason = RequestPasswordChangeFailure.Server_failure;

            //check smtp
            else if (RequestContext.Smtp() == null)
                failureReason = RequestPasswordChangeFailure.Smtp_not_processed;

            //send password change request link through email
            else if (!SendPasswordRequestMail(account, model, requestPasswordChangeActivity.CreateKey(RequestContext)))
                failureReason = RequestPasswordChangeFailure.Smtp_not_processed;

            //all checks have succeeded
            else
            {
                response.Succes = true;
            }

            #endregion

            //if we have errors, log them
            if (!response.Succes)
            {
                // The client gets the same generic message whatever the reason, so an unknown
                // e-mail looks like any other failure; the reason reaches only the log.
                response.Error = RequestContext.CmsMessages("validate_request_failed");

                var invalidModelState = !ModelState.IsValid;
                var logSb = new StringBuilder();

                // Smtp_not_processed has no case and falls to the default line, which also writes
                // the e-mail.
                switch (failureReason)
                {
                    case RequestPasswordChangeFailure.Blacklisted:
                        logSb.AppendFormat("Password change request failed. IP is blacklisted.").AppendLine();
                        break;
                    case RequestPasswordChangeFailure.Captcha:
                        logSb.AppendFormat("Password change request failed. Modelstate invalid.").AppendLine();
                        invalidModelState = true;
                        break;
                    case RequestPasswordChangeFailure.Processed_invalid_account:
                        logSb.AppendFormat("Password change request failed. Unknown account.").AppendLine();
                        break;
                    case RequestPasswordChangeFailure.Account_inactive:
                        logSb.AppendFormat("Password change request failed. Account is inactive.").AppendLine();
                        break;
                    case RequestPasswordChangeFailure.Server_failure:
                        logSb.AppendFormat("Password change request failed, cause createChangePasswordKey failed.").AppendLine();
                        break;
                    default:
                        logSb.AppendFormat("Password change request failed. Email={0}.", model.Email ?? "NULL").AppendLine();
                        break;
                }
                logSb.AppendFormat("Email: {0}", model.Email??string.Empty).AppendLine()
                    .AppendFormat("Modelstate:").AppendLine();
                // Model-state errors are appended only when the state was invalid or the reason is
                // Captcha.
                if (invalidModelState)
                {
                    foreach (var mK in ModelState.Keys)
                        foreach (var mErr in ModelState[mK].Errors)
                            logSb.Append(mErr.ErrorMessage ?? string.Empty).AppendLine();
                }

                Log(CmsActivitiesService.GetActivityLabel<RequestPasswordChangeActivity>(), logSb.ToString(), ApplicationLoggingLevel.Notice);
            }
            return Json(response);
        }


        /// <summary>
        /// Returns true only when SendViewAsSmtp yields a message id. Only then is the send logged
        /// and the account's access-mail date updated.
        /// </summary>
        protected virtual bool SendPasswordRequestMail(iAccountModel account, RequestPasswordModel model, string encryptedKey)
        {
            var mailService = new SendViewAsMessageService();
            var cmsSettings = RequestContext.Settings();
            // The default culture is in force while the link and the mail are built, scoped to
            // this using block.
            using (new TempCulture(RequestContext.Culture().DefaultCulture))
            {
                // ChangePassword(null!) only names the target action; the encrypted key is passed
                // as the id route value.
                var url = Url.Canonical<LoginController>(c => c.ChangePassword(null!), RequestContext, new { id = encryptedKey });

                // Other application profiles keep the canonical URL unchanged.
                if (RequestContext.ApplicationInfo().ApplicationProfile == CmsApplicationProfile.Portal)
                {
                    // Rewrite the URL to the current request
                    url = new Uri(url).RewriteTo(Request).ToString();
                }

                // Expires is now plus PasswordChangeRequestTimeout seconds; with 3600, for
                // example, the mail shows an expiry one hour after sending.
                var mailid = mailService.SendViewAsSmtp<RequestPasswordChangeModel>(
                                RequestContext,
                                model.Email,
                                RequestContext.CmsMessages("MailSubjectRequestPasswordChange"),
                                DefaultViews.RequestPasswordMailView,
                                new RequestPasswordChangeModel
                                {
                                    Organisation = RequestContext.SiteOwner()?.CompanyName,
                                    Name = account.Name,
                                    Email = model.Email,
                                    Url = url,
                                    Expires = DateTime.Now.AddSeconds(cmsSettings.PasswordChangeRequestTimeout)
                                });
                if (mailid != null)
                {
                    Log(CmsActivitiesService.GetActivityLabel<RequestPasswordChangeActivity>(), String.Format("Password change request send for email {0}. MsgId={1}", model.Email, mailid), ApplicationLoggingLevel.Notice);
                    CmsAccountHelper.UpdateDateSendAccessEmail(account);
                }
                return mailid != null;
            }
        }


        [AjaxRequest]
        [AuthorizationRequired(false)]
        public virtual IActionResult SignInChangePasswordForAccount([FromBody] SignInModel model)
        {
            if (model == null)
                throw new PageNotFoundException();

            // validationMessage caches the localized required-field text: the first empty field
            // fetches it and the second reuses it. Each value is tested after Slim, so input that
            // Slim reduces to empty counts as missing.
            string validationMessage = null;
            if (String.IsNullOrEmpty(model?.PW1?.Slim()))
                ModelState.AddModelError("PW1", validationMessage ?? (validationMessage = RequestContext.CmsMessages("validate_field_required")));
            if (String.IsNullOrEmpty(model?.PW2?.Slim()))
                ModelState.AddModelError("PW2", validationMessage ?? (validationMessage = RequestContext.CmsMessages("validate_field_required")));

            if (!ModelState.IsValid)
            {
                var response = CreateResponse();
                response.SetError(ModelState);

                return Json(response);
            }

            // With both fields present, the shared sign-in chain runs, and password states such as
            // ErrorPasswordValidationNotMatch come back as mapped messages.
            return Json(HandleSignInChain(model));
        }

        [AuthorizationRequired(false)]
        public virtual IActionResult ChangePassword(string id)
        {
            RequestContext.ViewHelper().DisableSocialMedia = true;
            RequestContext.ViewHelper().DisableTracking = true;

            // An empty key gives page-not-found. An unknown key throws InvalidRequestException
            // inside the try, so it is logged before being rethrown.
            if (String.IsNullOrEmpty(id))
                throw new PageNotFoundException();

            SignInModel model = null;
            try
            {
                RequestPasswordChangeActivity activity;
                if ((activity = RequestPasswordChangeActivity.GetActivityByKey(RequestContext, id)) == null)
                    throw new InvalidRequestException();

                //ensure session is active
                RequestContext.Session.SetSession();

                // The activity's stored culture is applied to the session only when it differs
                // from the current language.
                if (!string.IsNullOrEmpty(activity.Culture))
                {
                    var culture = activity.Culture.To<AvailableCultures>();
                    if (culture != RequestContext.Culture().LanguageCode())
                        RequestContext.Session.SetCulture(culture);
                }

                // The key ties the current session, the account and the activity together;
                // RequestPasswordChangeHandler later finds the activity through Key.FkActivity.
                model = new SignInModel
                {
                    Key = new SignInModel.LoginKey()
                    {
                        FkSession = RequestContext.Session.SessionId,
                        FkAccount = activity.FkAccount,
                        FkActivity = activity.Id
                    },
                };
                // Falls back to the site root when the activity stored no redirect.
                model.Url = activity.Redirect ?? Url.Content("~/");

                ViewBag.Model = model;
                ViewBag.Title = RequestContext.CmsMessages("TitleChangePassword");
            }
            catch (Exception ex)
            {
                // The format arguments are ordered message, key, exception type, so placeholder
                // {1} is the key. Any exception is logged at Warning and then rethrown unchanged.
                Log(CmsActivitiesService.GetActivityLabel<RequestPasswordChangeActivity>(), String.Format("Attempt to call PasswordChangeRequest with key {1} failed with exception {0} ({2})", ex.Message, id ?? String.Empty, ex.GetType()), ApplicationLoggingLevel.Warning);

                throw;
            }

            return View(DefaultViews.PasswordChangeRequestView ?? "~/Portal/Views/Login/ChangePassword.cshtml");
        }

        [AjaxRequest]
        [AuthorizationRequired(false)]
        public IActionResult RequestPasswordChangeHandler([FromBody] SignInModel model)
        {
            var response = CreateResponse();
            // The activity is found by the id in the posted key; if none is found, the throw
            // expression raises InvalidRequestException.
            var requestPasswordChangeActivity = RequestPasswordChangeActivity.GetActivityByKey(RequestContext, model.Key.FkActivity.Value)
                ?? throw new InvalidRequestException();

            // Password rules and the change itself are left to ValidatePasswordChange. On failure
            // the mapped message is returned, and an unmapped state with an exception is rethrown.
            response.Succes = CmsLoginService.ValidatePasswordChange(RequestContext, model);
            if (!response.Succes)
            {
                var errorMessage = GetErrorMessage(model);
                if (errorMessage == null && model.Validation.Ex != null)
                    throw model.Validation.Ex;
                response.Error = errorMessage;
                return Json(response);
            }

            // The link is used now: GetActivityByKey refuses it from here on.
            requestPasswordChangeActivity.SetProgress(RequestContext);
            response.Message = RequestContext.CmsMessages("PasswordChangedPleaseLogin");
            // Uses the activity's stored redirect, else the Login action, so the user next signs
            // in with the new password.
            response.Redirect = requestPasswordChangeActivity.Redirect ?? Url.Action<LoginController>(c => c.Login());
            return Json(response);
        }

        protected virtual void OnSignInAccount(iAccountModel account)
        {
            // The failed-counter reset and the sign-in date share one EntityHelper, disposed when
            // the block ends. The account is attached to the session before the service hook and
            // OnSignInSucces run, so both see a signed-in session.
            using (EntityHelper entityHelper = EntityHelper.Create())
            {
                CmsAccountHelper.ResetFailedCounter(entityHelper, account);
                CmsAccountHelper.SetSignInDate(entityHelper, account);

                RequestContext.Session.AttachAccount(account);
                
                CmsLoginService.OnLoginSucces(RequestContext);

                OnSignInSucces(account);

                // Logs the account e-mail at Notice under the fixed label SignIn.
                Log("SignIn", account.Email + " has signed in succesfully", ApplicationLoggingLevel.Notice);
            }
        }
    }
}
