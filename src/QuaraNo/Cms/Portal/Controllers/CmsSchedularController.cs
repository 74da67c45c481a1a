/*
 * Super-only portal screens for scheduled jobs: a page with an autoloading list plus AJAX actions
 * that load, delete and save single entries. SchedularHelper does all data work; the controller
 * validates input, wraps results in VerboseResponseResult and returns JSON. Details also supplies
 * the form's dropdown data for domains and script instances, whether or not an entry is being
 * edited.
 */
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Portal;
using QuaraNo.Cms.Controllers;

using Microsoft.AspNetCore.Mvc;

using QuaraNo.Cms.Common;
using System.Linq;

using QuaraNo.Cms.Authentication;

namespace QuaraNo.Cms.Portal.Controllers {

    [AuthorizationRequired(Authentication.CmsAuthorizationRoles.Super)]
    public class CmsSchedularController : PortalControllerBase {
        public readonly SchedularHelper SchedularHelper;

        public CmsSchedularController(CmsRequestContext requestContest, SchedularHelper schedularHelper) : base(requestContest) {
            this.SchedularHelper = schedularHelper;
        }

        #region Schedular
        [PortalNode(Name = "Schedular", Order = 1, Hide = true, Icon = FancyButtonIcon.Boardgame, Group = CmsPageGroup.System, Tabgroup = "Domain")]
        public IActionResult Schedular() {
            return View("~/Portal/Views/CmsSchedular/Schedular.cshtml");
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public IActionResult SchedularOverview([FromBody]SchedularAutoloadModel model) {
            // The list cannot be filtered or paged without a model, so a missing body is rejected.
            if(model == null) {
                throw new InvalidRequestException();
            }
            return Autoload(SchedularHelper.Overview(this.RequestContext, model), model);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public IActionResult SchedularDetails([FromBody]SchedularViewModel model) {
            VerboseResponseResult<SchedularModel> result = CreateResponse<SchedularModel>();
            // With an Id the entry is loaded and success means it was found; without one the reply
            // succeeds with no data, giving the client an empty form for a new entry.
            if(model != null && model.Id != null) {
                result.Data = this.SchedularHelper.Details(model.Id.Value);
                result.Succes = result.Data != null;
            } else {
                result.Succes = true;
            }
            result.FormData = new {
                dropdownInstances = this.RequestContext.DomainCache().Select(d => {
                    return new QuaraNo.Common.KeyValueModel<uint>(d.Id, d.Name);
                }),
                dropdownScriptInstances = SchedularHelper.SchedularIntancesList.Value
            };


            return Json(result);
        }
        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public IActionResult SchedularDelete([FromBody]SchedularViewModel model) {
            // Deleting needs an Id, so a missing body or Id is rejected before the helper runs.
            if(model == null || model.Id == null) {
                throw new InvalidRequestException();
            }

            VerboseResponseResult result = CreateResponse();
            result.Succes = SchedularHelper.Delete(this.RequestContext, model);
            return Json(result);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public IActionResult SchedularSave([FromBody]SchedularViewModel model) {
            VerboseResponseResult result = CreateResponse();

            // Validation errors are sent back in the response and nothing is saved; otherwise
            // success means the helper returned a saved result.
            if(ModelState.IsValid == false) {
                result.SetError(this.ModelState);
            } else {
                result.Data = SchedularHelper.Save(this.RequestContext, model);
                result.Succes = result.Data != null;
            }
            return Json(result);
        }
        
        #endregion

    }
}
