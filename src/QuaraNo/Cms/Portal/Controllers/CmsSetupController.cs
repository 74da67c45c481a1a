/*
 * Runs the first-time setup of an installation, allowed only while the domain cache is empty.
 * Index starts a fresh session and shows the setup form; SaveSetup checks the posted model, runs
 * CmsSetupService and sends the client to the site root. Once setup has created a domain, both
 * actions answer 404.
 */
using QuaraNo.Cms.Portal.Common.Setup;

using QuaraNo.Cms.Account;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Session;
using QuaraNo.Common;

using Microsoft.AspNetCore.Mvc;
using QuaraNo.Common.Validation;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Portal.Controllers {
    public class CmsSetupController : CmsControllerBase {
        /// <summary>
        /// Re-evaluated on every access, so setup closes as soon as any domain exists.
        /// </summary>
        protected bool SetupAllowed => RequestContext.DomainCache().IsEmpty();
        public readonly CmsAccountHelper CmsAccountHelper;

        public CmsSetupController(CmsRequestContext requestContext, CmsAccountHelper cmsAccountHelper) : base(requestContext) {
            this.CmsAccountHelper = cmsAccountHelper;
            // Every setup page is kept out of search indexing, caching, tracking and social-media
            // markup.
            CmsViewHelper viewHelper = requestContext.ViewHelper();
            viewHelper.DisableIndexing = true;
            viewHelper.DisableCaching = true;
            viewHelper.DisableTracking = true;
            viewHelper.DisableSocialMedia = true;
        }

        public IActionResult Index() {
            if (this.SetupAllowed == false) {
                throw new PageNotFoundException();
            }

            // Any existing session is destroyed before a new one is set, so setup always begins on
            // a clean session.
            if (this.RequestContext.HasSession()) {
                this.RequestContext.Session.Destroy();
            }
            this.RequestContext.Session.SetSession();
            return View("~/Portal/Views/CmsSetup/Index.cshtml");
        }


        #region Save
        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public IActionResult SaveSetup([FromBody]CmsSetupModel model) {
            // Checked again on save, so a second submission after a successful setup is refused.
            if (this.SetupAllowed == false) {
                throw new PageNotFoundException();
            }

            if (model == null) {
                throw new InvalidRequestException();
            }

            VerboseResponseResult result = CreateResponse();
            if(ModelState.IsValid == false) {
                result.SetError(this.ModelState);
            } else {
                result.Succes = new CmsSetupService().Setup(this.RequestContext, model);
                // Setup signs the new account in; the client needs that session's tokens.
                if (result.Succes)
                    result.Data = new SessionLoginRefreshModel { rv = RequestContext.SessionRequestValidator(), rt = RequestContext.SessionRequestRefreshToken() };
                // The redirect to the root is set whether or not setup succeeded, as long as the
                // model was valid.
                result.Redirect = Url.Content("~/");
            }
            return Json(result);
        }

        #endregion

    }
}
