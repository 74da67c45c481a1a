/*
 * Serves the admin portal's domain management screen: one action returns the page, and the rest
 * are AJAX endpoints that load or save a domain's general settings, SMTP accounts, icons, service
 * worker, cookies, site owner and error views. Most endpoints first reject a body without its key
 * id, then pass the work to DomainHelper, CmsDomainIconService or ICmsServiceWorkerService. Each
 * wraps the result in a JSON response whose Succes flag usually just records whether the service
 * returned data. Detail endpoints also attach FormData with the select lists the client form
 * needs, built by DomainViewFormData or inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Domain;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Lucene;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Common.ServiceWorker;
using QuaraNo.Cms.Portal.Domain;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Validation;
using QuaraNo.Common;
using QuaraNo.Common.Lucene;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// The role requirement is set on the class, so it covers every action below, the plain Domain
    /// view included.
    /// </summary>
    [AuthorizationRequired(CmsAuthorizationRoles.FullAdministrator)]
    public class CmsDomainController : PortalControllerBase
    {
        /// <summary>
        /// Set once in the constructor. DomainHelper does most reads and saves; the icon and
        /// service worker services each back their own tab.
        /// </summary>
        public readonly ICmsServiceWorkerService ServiceWorkerService;
        public readonly DomainHelper DomainHelper;
        public readonly CmsDomainIconService DomainIconService;

        /// <summary>
        /// The request context goes to the base class, and the actions reach it through
        /// RequestContext.
        /// </summary>
        public CmsDomainController(ICmsServiceWorkerService serviceWorkerService, CmsRequestContext requestContest, DomainHelper domainHelper, CmsDomainIconService domainIconService) : base(requestContest)
        {
            ServiceWorkerService = serviceWorkerService;
            DomainHelper = domainHelper;
            DomainIconService = domainIconService;
        }

        /// <summary>
        /// Declared const because the PortalNode attribute on Domain takes it as Tabgroup, and
        /// attribute arguments must be compile-time constants.
        /// </summary>
        public const string TabGroup = "Domain";

        /// <summary>
        /// Registers the domain page as a system portal node. Its tabs are grouped under TabGroup.
        /// </summary>
        [PortalNode(Name ="Domain", Order = 1, Icon = FancyButtonIcon.Bundle, Group = CmsPageGroup.System, Tabgroup = TabGroup)]
        public IActionResult Domain()
        {
            return View("~/Portal/Views/CmsDomain/Domain.cshtml");
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainOverview([FromBody] DomainAutoloadModel model)
        {
            // The helper builds the overview rows for the current request, and Autoload pairs them
            // with the posted model, which carries the paging state.
            return Autoload(DomainHelper.Overview(RequestContext, model), model);
        }

        /// <summary>
        /// Builds an anonymous object of select lists for the domain form. Layouts and cultures are
        /// the same for every domain. Authorizations belong to fkDomain, or to the domain of the
        /// current request when it is null. Layout and action views keep their FkDomain so the
        /// client can tell which domain each belongs to. Virtual, so a subclass can supply other
        /// lists.
        /// </summary>
        protected virtual object DomainViewFormData(uint? fkDomain = null)
        {
            // Read once and filtered twice below, into layout views and action views.
            var allNodes = RequestContext.NodeViewCache();
            return new
            {
                Layouts = RequestContext.SiteStructure().GetRootNodes(),
                Authorizations = RequestContext.DomainAuthorizationEntityCache(fkDomain ?? RequestContext.Domain.Id).Select(a => new CmsSelectItem() { Id = a.Id, Label = a.Description }),
                Cultures = RequestContext.CultureCache().Select(a => new CmsSelectItem() { Id = a.Id, Label = a.Culture }),
                Layoutviews = allNodes.LayoutOnly().Select(a => new DomainCmsSelectItem() { Id = a.Id, Label = a.Description, FkDomain = a.FkDomain }),
                ActionViews = allNodes.ActionsOnly().Select(a => new DomainCmsSelectItem() { Id = a.Id, Label = a.Description, FkDomain = a.FkDomain }),
            };
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainDetails([FromBody] DomainModel model)
        {
            // The null-conditional also catches a missing body, so a null model and a model
            // without an Id both end in InvalidRequestException.
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }

            var response = CreateResponse<DomainModel>();
            response.Data = DomainHelper.GetDetails<DomainModel>(model.Id.Value);
            // A null result means no domain was found for the id; Succes stays false and no
            // FormData is built.
            response.Succes = response.Data != null;
            // Blanks every SMTP password on the returned model before it is serialized, so stored
            // passwords are not sent to the browser.
            if (response.Succes && !response.Data.Smtp.IsEmpty())
            {
                foreach (var smtp in response.Data.Smtp)
                {
                    smtp.Password = null;
                }
            }
            if (response.Succes)
            {
                // Passes the loaded domain's id, so the authorization list matches that domain and
                // not the domain the admin is browsing from.
                response.FormData = DomainViewFormData(response.Data.Id);
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public virtual IActionResult DomainIconDetails([FromBody] DomainIconModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }
            // The entity helper lives only while the icon model is built and is disposed when the
            // block exits. Succes is set to true whatever the service returns.
            using (var entityHelper = EntityHelper.Create())
            {
                var response = CreateResponse<DomainIconModel>();
                response.Data = DomainIconService.GetDomainIconModel(entityHelper, RequestContext.UrlHelper(), model.Id.Value);
                response.Succes = true;
                return Json(response);
            }
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public virtual IActionResult DomainIconSave([FromBody] DomainIconModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }

            var urlHelper = RequestContext.UrlHelper();
            var response = CreateResponse<DomainIconModel>();
            response.Data = DomainIconService.Save(RequestContext, model);
            response.Succes = true;
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public virtual IActionResult DomainIconDelete([FromBody] DomainIconModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }

            var urlHelper = RequestContext.UrlHelper();
            var response = CreateResponse<DomainIconModel>();
            response.Data = DomainIconService.Delete(RequestContext, model);
            response.Succes = true;
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainSmtpDetails([FromBody] DomainSmtpModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }

            var response = CreateResponse<DomainSmtpModel>();
            // Same flow as DomainDetails, including the password blanking and the form data, but
            // typed as the SMTP model for the SMTP tab.
            response.Data = DomainHelper.GetDetails<DomainSmtpModel>(model.Id.Value);
            response.Succes = response.Data != null;
            if (response.Succes && !response.Data.Smtp.IsEmpty())
            {
                foreach (var smtp in response.Data.Smtp)
                {
                    smtp.Password = null;
                }
            }
            if (response.Succes)
            {
                response.FormData = DomainViewFormData(response.Data.Id);
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainDetailsNew([FromBody] DomainModel model)
        {
            var response = CreateResponse<DomainModel>();
            response.Succes = true;
            // Sends no data and ignores the posted model. FormData is built with no domain id, so
            // authorizations come from the request's current domain.
            response.FormData = DomainViewFormData();
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainServiceWorker([FromBody] DomainModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }
            var response = CreateResponse<DomainServiceWorkerSettingsModel>();
            // sw is null when the domain has no saved settings. The response then falls back to
            // defaults: Init takes its type's default, AllowCache and NotificationTitle stay null,
            // and PathsToCache becomes the three listed paths. For example, a fresh domain gets
            // PathsToCache of "/theme", "/Asset" and "/images".
            var sw = ServiceWorkerService.DomainServiceWorkerSettingsModel(RequestContext, model.Id.Value);
            response.Data = new DomainServiceWorkerSettingsModel()
            {
                FkDomain = model.Id.Value,
                Init = sw?.Init ?? default,
                AllowCache = sw?.AllowCache,
                NotificationTitle = sw?.NotificationTitle,
                PathsToCache = sw?.PathsToCache ?? new List<string>() { "/theme", "/Asset", "/images" },
            };
            response.Succes = true;
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainServiceWorkerSave([FromBody] DomainServiceWorkerSettingsModel model)
        {
            // The settings are saved under FkDomain, not under an Id, so that is the field that
            // must be present.
            if (model?.FkDomain == null)
            {
                throw new InvalidRequestException();
            }

            var response = CreateResponse<DomainServiceWorkerModel>();
            response.Data = ServiceWorkerService.Save(RequestContext, model.FkDomain.Value, model);
            response.Succes = response.Data != null;
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainCookies([FromBody] DomainModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }
            var response = CreateResponse<DomainCookieSettingsModel>();
            // Succes is false when the helper returns no cookie settings for the id.
            response.Data = DomainHelper.GetCookieDetails(model.Id.Value);
            response.Succes = response.Data != null;
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainSave([FromBody] DomainModel model)
        {
            var response = new VerboseResponseResult<DomainModel>() { Succes = false };
            // Each view path is checked only when it is filled in. Any result other than true from
            // ValidateViewExists, null included, adds a field error under that property name.
            if (!string.IsNullOrEmpty(model.ErrorView) && RequestContext.ValidateViewExists(model.ErrorView) != true)
            {
                ModelState.TryAddModelError("ErrorView", "Invalid path");
            }
            if (!string.IsNullOrEmpty(model.LoginViewOverride) && RequestContext.ValidateViewExists(model.LoginViewOverride) != true)
            {
                ModelState.TryAddModelError("LoginViewOverride", "Invalid path");
            }
            // IsValid now covers both binding errors and the two path errors added above, so
            // SetError reports them all in one response.
            if (ModelState.IsValid == false)
            {
                response.SetError(ModelState);
            }
            else
            {
                response.Data = DomainHelper.Save(RequestContext, model);
                // A null result from Save is turned into a general error message alongside the
                // false Succes flag.
                response.Succes = response.Data != null;
                if (!response.Succes)
                {
                    response.Error = "Failed to save the domain";
                }
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest, IgnoreModelErrors("Name", "Description", "Role")]
        public IActionResult DomainSmtpSave([FromBody] DomainSmtpModel model)
        {
            if (model?.Id == null)
            {
                throw new InvalidRequestException();
            }
            // The response is typed as DomainModel even though the input is the SMTP model,
            // matching what SaveSmtp returns.
            var response = new VerboseResponseResult<DomainModel>() { Succes = false };
            if (ModelState.IsValid == false)
            {
                response.SetError(ModelState);
            }
            else
            {
                response.Data = DomainHelper.SaveSmtp(RequestContext, model);
                response.Succes = response.Data != null;
                if (!response.Succes)
                {
                    response.Error = "Failed to save the domain";
                }
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainSiteOwnerSave([FromBody] SiteOwnerViewModel model)
        {
            // Unlike the other save actions, a null result here leaves Succes false without
            // setting an Error message.
            var response = CreateResponse<DomainModel>();
            if (ModelState.IsValid == false)
            {
                response.SetError(ModelState);
            }
            else
            {
                response.Data = DomainHelper.SaveSiteOwner(RequestContext, model);
                response.Succes = response.Data != null;
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainSaveCookieSettings([FromBody] DomainCookieSettingsViewModel model)
        {
            var response = new VerboseResponseResult<DomainModel>() { Succes = false };
            if (ModelState.IsValid == false)
            {
                response.SetError(ModelState);
            }
            else
            {
                response.Data = DomainHelper.SaveCookieSettings(RequestContext, model);
                response.Succes = response.Data != null;
                if (!response.Succes)
                {
                    response.Error = "Failed to save the domain";
                }
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult DomainDelete([FromBody] DomainModel model)
        {
            var response = new VerboseResponseResult() { Succes = false };
            if (ModelState.IsValid == false)
            {
                response.SetError(ModelState);
            }
            else
            {
                // Succes is the helper's boolean result directly; no data is returned after a
                // delete.
                response.Succes = DomainHelper.Delete(RequestContext, model);
            }
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult ErrorViewOverview([FromBody] DomainErrorViewsAutoload pager)
        {
            if (pager?.FkDomain == null)
            {
                throw new InvalidRequestException();
            }

            // The pager is used only for its domain id. Autoload is called without it, unlike
            // DomainOverview.
            return Autoload(DomainHelper.ErrorViewOverview(RequestContext, pager.FkDomain.Value));
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult ErrorViewOverviewDetails([FromBody] DomainErrorViewsModel model)
        {
            var response = CreateResponse<DomainErrorViewsModel>();
            // A null model or one without an Id stands for a new error view: the posted model is
            // echoed back, possibly null, with Succes true so the form opens for entry.
            if (model != null && model.Id != null)
            {
                response.Data = DomainHelper.ErrorViewDetails(RequestContext, model.Id.Value);
                response.Succes = response.Data != null;
            }
            else
            {
                response.Data = model;
                response.Succes = true;
            }

            // Node views come straight from the entity collection cache. They are split by
            // ViewType into the success and error view lists, and Codes lists the HttpStatusCodes
            // enum as key/value pairs for the status dropdown.
            var allNodes = RequestContext.GetService<EntityCollectionCache<NodeViewEntity>>().Collection;
            response.FormData = new
            {
                Codes = typeof(HttpStatusCodes).GetEnumKeyValueList(),
                Success = allNodes.Where(l => l.ViewType == eNodeViewType.Success).ToList(),
                Error = allNodes.Where(l => l.ViewType == eNodeViewType.Error).ToList()
            };
            return Json(response);
        }

        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult ErrorViewOverviewSave([FromBody] DomainErrorViewsModel model)
        {
            if (model?.FkDomain == null)
            {
                // A missing domain raises a plain Exception here, not the InvalidRequestException
                // used by the other actions.
                throw new Exception("Domain not set");
            }
            var response = CreateResponse<DomainErrorViewsModel>();
            if (ModelState.IsValid == false)
            {
                response.SetError(ModelState);
            }
            else
            {
                // Saved under the domain id taken from the model; Succes reflects whether the
                // helper returned the stored row.
                response.Data = DomainHelper.ErrorViewSave(RequestContext, model.FkDomain.Value, model);
                response.Succes = response.Data != null;
            }
            return Json(response);
        }

        /// <summary>
        /// Adds the owning domain's id to the standard autoload paging model, so ErrorViewOverview
        /// knows whose error views to list.
        /// </summary>
        public class DomainErrorViewsAutoload : AutoloadModel
        {
            public uint? FkDomain { get; set; }
        }
    }
}
