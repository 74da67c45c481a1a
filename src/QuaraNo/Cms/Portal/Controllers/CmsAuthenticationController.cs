/*
 * Serves the portal's account and authorization management: two page actions return Razor views,
 * and the other actions are JSON endpoints for listing, loading, saving, password setting,
 * impersonation, authorization cache reset and search index rebuilding. Most JSON actions follow
 * one pattern: CreateResponse builds the result, Data and Succes are filled from CmsAccountHelper
 * or the authorization service, and detail endpoints attach dropdown options as FormData through
 * AddFormData or GetAuthorizationFormData. Successful account and authorization saves signal
 * IMutationHandlerWaitHandler, while failed or invalid ones do not. Missing identifiers throw
 * instead of returning an error response.
 */
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Portal.Account;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Portal.Common.Authorization;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Session;
using QuaraNo.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Orm;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// These roles apply to every action of the controller; AccountImpersonate and RecreateIndexes
    /// also carry their own AuthorizationRequired attribute.
    /// </summary>
    [AuthorizationRequired(CmsAuthorizationRoles.Admin, CmsAuthorizationRoles.AccountManager)]
    public class CmsAuthenticationController : PortalControllerBase
    {
        public readonly CmsAccountHelper CmsAccountHelper;
        /// <summary>
        /// Used for the authorization list, save and reset actions; AddFormData instead resolves
        /// ICmsAuthorizationService from RequestContext.
        /// </summary>
        public readonly ICmsAuthorizationService AuthorizationService;

        /// <summary>
        /// Shared by both PortalNode attributes, so the Accounts page and the hidden Authorizations
        /// page use the same tab group.
        /// </summary>
        public const string TabGroup = "accounts";

        public CmsAuthenticationController(CmsRequestContext requestContest, CmsAccountHelper cmsAccountHelper, ICmsAuthorizationService authorizationService) : base(requestContest)
        {
            CmsAccountHelper = cmsAccountHelper;
            AuthorizationService = authorizationService;
        }

        [PortalNode(Name = "Accounts", Group = CmsPageGroup.System, Tabgroup = TabGroup, Icon = FancyButtonIcon.Users)]
        public virtual IActionResult AccountOverview()
        {
            return View("~/Portal/Views/CmsAuthentication/AccountOverview.cshtml");
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public virtual IActionResult AccountOverviewList([FromBody] AccountOverviewAutoloadModel pager)
        {
            // The pager goes to the helper for the query and to Autoload again, which wraps the
            // returned accounts with the paging state.
            var accounts = CmsAccountHelper.GetOverview(RequestContext, pager);
            return Autoload<SimpleAccountModel>(accounts, pager);
        }

        /// <summary>
        /// Overwrites result.FormData on the passed instance and returns that same instance;
        /// callers ignore the return value and rely on the mutation.
        /// </summary>
        protected VerboseResponseResult<iAccountModel> AddFormData(VerboseResponseResult<iAccountModel> result)
        {
            // Admin appears in both role lists, and each list is passed to IsAuthorized to set one
            // of the two form flags.
            var accountManagerRoles = new List<CmsAuthorizationRoles>()
            {
                CmsAuthorizationRoles.AccountManager,
                CmsAuthorizationRoles.Admin
            };

            var authorizationRoles = new List<CmsAuthorizationRoles>()
            {
                CmsAuthorizationRoles.Application,
                CmsAuthorizationRoles.Admin
            };

            var authService = RequestContext.GetService<ICmsAuthorizationService>();
            var authorizations = authService.Current.List;

            // A null AuthorizationType counts as Frontend here, and an empty Label falls back to
            // Description for both sorting and display; Id.Value throws for an authorization
            // without an id.
            var frontendAuthroizations = authorizations.Where(a => a.AuthorizationType.GetValueOrDefault(AuthorizationType.Frontend) == AuthorizationType.Frontend)
                .OrderBy(a => a.Label ?? a.Description)
                .Select(a => new DomainKeyValueModel()
                {
                    Id = a.Id.Value,
                    Label = a.Label ?? a.Description,
                    FkDomain = a.FkDomain,
                }).ToList();

            // Unlike the query above, a null type becomes the enum's default value rather than
            // Frontend, and sorting and display use Label alone with no Description fallback.
            var backendAuthroizations = authorizations.Where(a => a.AuthorizationType.GetValueOrDefault() == AuthorizationType.Backend)
                .OrderBy(a => a.Label )
                .Select(a => new DomainKeyValueModel()
                {
                    Id = a.Id.Value,
                    Label = a.Label,
                    FkDomain = a.FkDomain,
                }).ToList();

            // Anonymous object serialized as the form options; its property names are what the
            // client sees.
            result.FormData = new
            {
                isAccountManager = RequestContext.IsAuthorized(accountManagerRoles),
                isAuthorizationManager = RequestContext.IsAuthorized(authorizationRoles),
                domains = RequestContext.DomainCache().Where(d => d.Role == DomainRole.Frontend).Select(d => new KeyValueModel<uint>()
                {
                    Id = d.Id,
                    Label = d.Name,
                }).ToList(),
                authorizations = frontendAuthroizations,
                backendAuthroizations
            };

            return result;
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AccountDetailsNew([FromBody] SimpleAccountModel model)
        {
            var result = CreateResponse<iAccountModel>();
            // New accounts start active; nothing is stored here, since the record is only created
            // later by AccountSave.
            result.Data = new CmsAccountModel()
            {
                IsActive = true,
            };
            result.Succes = true;

            AddFormData(result);
            return Json(result);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        public virtual IActionResult AccountDetails([FromBody] SimpleAccountModel model)
        {
            // A missing body or id throws InvalidRequestException instead of returning an
            // unsuccessful response.
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }

            var result = CreateResponse<iAccountModel>();

            result.Data = CmsAccountHelper.GetDetails(RequestContext, model.Id);
            // Succes mirrors whether the helper found the account, and form options are added only
            // when it did.
            result.Succes = result.Data != null;

            if (result.Succes)
            {
                AddFormData(result);
            }

            return Json(result);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AccountSave([FromBody] SimpleAccountModel model)
        {
            var result = CreateResponse<iAccountModel>();

            // With invalid model state nothing is saved and the validation errors go back in the
            // response.
            if (!ModelState.IsValid)
            {
                result.SetError(ModelState);
            }
            else
            {
                result.Data = CmsAccountHelper.SaveAccount(RequestContext, model);
                result.Succes = result.Data != null;
                if (result.Succes)
                {
                    // Signaled only after a save returned data; the same signal follows
                    // AuthorizationSave.
                    RequestContext.GetService<IMutationHandlerWaitHandler>().Set();
                }
            }

            return Json(result);
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public virtual IActionResult AccountSetPassword([FromBody] AccountPasswordModel model)
        {
            var result = CreateResponse();

            // The mismatch is added before the IsValid check so it is reported together with other
            // validation errors; for example "abc" against "abd" puts an error on
            // PasswordVerification.
            if (model.Password != model.PasswordVerification)
            {
                ModelState.AddModelError(nameof(model.PasswordVerification), "Passwords dont match");
            }

            if (!ModelState.IsValid)
            {
                result.SetError(ModelState);
            }
            else
            {
                // Lookup and password change run on one EntityHelper, disposed when the block
                // ends; FkAccount.Value throws if no account id was posted.
                using (var entityHelper = EntityHelper.Create())
                {
                    var account = CmsAccountHelper.GetAccount(entityHelper, model.FkAccount.Value);
                    result.Succes = CmsAccountHelper.SetPassword(entityHelper, account, model.Password);
                }
            }

            return Json(result);
        }

        /// <summary>
        /// Needs the Application role in addition to the controller-level attribute.
        /// </summary>
        [AuthorizationRequired(CmsAuthorizationRoles.Application)]
        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AccountImpersonate([FromBody] AccountImpersonationModel model)
        {
            var result = CreateResponse();

            if (!ModelState.IsValid)
            {
                result.SetError(ModelState);
            }
            else
            {
                using (var dbHelper = EntityHelper.Create())
                {
                    // The entity is fetched by posted id and then converted by the helper; a null
                    // result stops with a generic exception.
                    AccountEntity accountEntitiy = dbHelper.FetchEntity<AccountEntity>(AccountFields.Id == model.Id);
                    var account = CmsAccountHelper.GetAccount(dbHelper, accountEntitiy);

                    if (account == null)
                    {
                        throw new Exception("Invalid account");
                    }

                    // A null IsActive fails this check too, so only accounts explicitly marked
                    // active can be impersonated.
                    if (account.IsActive != true)
                    {
                        throw new ForbiddenException();
                    }

                    // Impersonation works only when the current session implements
                    // ISessionImpersonatable; otherwise the request fails with an exception.
                    if (!(RequestContext.Session is ISessionImpersonatable))
                    {
                        throw new Exception("Session doesn't support impersonation");
                    }

                    ((ISessionImpersonatable)RequestContext.Session).ImpersonateAccount(account);

                    result.Succes = true;
                    // After switching the session the client is told to go to the application
                    // root.
                    result.Redirect = Url.Content("~/");
                }
            }

            return Json(result);
        }

        [PortalNode(Name = "Authorizations", Group = CmsPageGroup.System, Order = 2, Hide = true, Tabgroup = TabGroup)]
        public virtual IActionResult Authorizations()
        {
            return View("~/Portal/Views/CmsAuthentication/Authorizations.cshtml");
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AuthorizationOverview([FromBody] AuthorizationAutoloadModel model)
        {
            // With no filter or no filter type every authorization passes; results are sorted by
            // Label before paging so each page cuts the same ordered list.
            var list = AuthorizationService.Current.List
                .Where(f => model.Filter != null && model.Filter.Type.HasValue ? f.AuthorizationType == model.Filter.Type.Value : true)
                .OrderBy(a => a.Label)
                .UsePager(model)
                .Select(i => new CmsAuthorizationModel()
                {
                    Id = i.Id,
                    Label = i.Label,
                    Description = i.Description,
                    AuthorizationType = i.AuthorizationType
                });

            return Autoload<CmsAuthorizationModel>(list, model);
        }

        /// <summary>
        /// Builds the options for the authorization form: the authorization whose id is passed is
        /// left out of its own list, and only untyped or Frontend authorizations are offered; with
        /// id null none are excluded by the first filter.
        /// </summary>
        protected object GetAuthorizationFormData(List<CmsAuthorizationModel> authorizations, uint? id)
        {
            return new
            {
                authorizations = authorizations
                    .Where(a => a.Id != id)
                    .Where(a => a.AuthorizationType is null || a.AuthorizationType == AuthorizationType.Frontend)
                    .Select(a => new KeyValueModel<uint?>(a.Id, a.Label))
                    .ToList(),
                domains = RequestContext.DomainCache().Select(d => new KeyValueModel<uint?>(d.Id, d.Name)).ToList(),
                roles = typeof(CmsAuthorizationRoles).AsKeyValueModel<uint>().OrderBy(r => r.Label).ToList(),
            };
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AuthorizationNew([FromBody] SessionRequestModel model)
        {
            var result = CreateResponse<CmsAuthorizationModel>();
            var authorizations = AuthorizationService.Current.List;

            result.Succes = true;
            // Succes was set true just above, so form data is always built for a new
            // authorization.
            result.FormData = result.Succes ? GetAuthorizationFormData(authorizations, null) : null;

            return Json(result);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AuthorizationDetails([FromBody] CmsAuthorizationViewModel model)
        {
            // A missing body or id throws InvalidRequestException.
            if (model == null || !model.Id.HasValue)
            {
                throw new InvalidRequestException();
            }

            var result = CreateResponse<CmsAuthorizationModel>();
            var authorizations = AuthorizationService.Current.List;

            result.Data = authorizations.FirstOrDefault(m => m.Id == model.Id);
            result.Succes = result.Data != null;
            if (result.Succes)
            {
                // Child ids are copied into FkAuthChildren for the form; it stays null when the
                // authorization has no Children list.
                result.Data.FkAuthChildren = result.Data.Children?.Select(c => c.Id.Value).ToList();
                result.FormData = result.Succes ? GetAuthorizationFormData(authorizations, model.Id) : null;
            }

            return Json(result);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult AuthorizationSave([FromBody] CmsAuthorizationViewModel model)
        {
            // A null body throws before model state is checked.
            if (model == null)
            {
                throw new InvalidRequestException();
            }

            var result = CreateResponse<CmsAuthorizationModel>();

            if (!ModelState.IsValid)
            {
                result.SetError(ModelState);
            }
            else
            {
                result.Data = AuthorizationService.Save(RequestContext, model);
                result.Succes = result.Data != null;
                if (result.Succes)
                {
                    RequestContext.GetService<IMutationHandlerWaitHandler>().Set();
                }
            }

            return Json(result);
        }

        [AjaxRequest]
        [SessionUpdate]
        public virtual IActionResult AuthorizationReset()
        {
            // Only the cache-backed service implementation has something to refresh; with any
            // other implementation the action just reports success.
            if (AuthorizationService is CmsAuthorizationCacheService cachedAuthService)
            {
                cachedAuthService.ForceUpdate();
            }
          
            var result = CreateResponse();
            result.Succes = true;

            return Json(result);
        }

        /// <summary>
        /// Restricted to Admin; it rebuilds the search index through the mutation tracker and
        /// reports success.
        /// </summary>
        [AuthorizationRequired(CmsAuthorizationRoles.Admin)]
        public virtual IActionResult RecreateIndexes()
        {
            RequestContext.GetService<MutationTracker<MutationHandlerContainer>>().CreateSearchIndex();
            
            var result = CreateResponse();

            result.Succes = true;

            return Json(result);
        }

        /// <summary>
        /// Adds the owning domain id to the id and label pair, so the client can group the account
        /// form's authorization options by domain.
        /// </summary>
        public class DomainKeyValueModel : KeyValueModel<uint>
        {
            public uint? FkDomain { get; set;}
        }
    }
}
