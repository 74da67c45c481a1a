/*
 * Serves the portal page where signed-in users manage their own account, plus the AJAX endpoints
 * that page calls. It loads and saves the user's details, uploads an avatar, changes the password
 * and sets up two-factor login. The 2FA setup takes two calls: Details2Fa issues a key and an OTP
 * URI, and Details2FaValidate must then receive that key back with a code before anything is
 * stored. Every data operation is handed to CmsAccountHelper or AccountPasswordHelper, and the
 * current account is always taken from RequestContext, never from the request body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaraNo.Cms;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Session;
using QuaraNo.Common;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.IO;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.Validation;
using QuaraNo.Orm.Entities;

using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Portal.Account;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.TrackMutations;

namespace QuaraNo.Cms.Portal.Controllers
{
    public class CmsAccountController : PortalControllerBase
    {
        public readonly CmsAccountHelper CmsAccountHelper;
        public readonly AccountPasswordHelper AccountPasswordHelper;
        public CmsAccountController(CmsRequestContext requestContext, CmsAccountHelper cmsAccountHelper, AccountPasswordHelper passwordHelper) : base(requestContext)
        {
            this.CmsAccountHelper = cmsAccountHelper;
            this.AccountPasswordHelper = passwordHelper;
        }

        [Route("[controller]/[action]/{selectedTab?}")]
        public virtual IActionResult Account(string selectedTab)
        {
            // The optional route segment is passed to the view so the page can open on that tab;
            // when the segment is absent, the value is null.
            this.ViewBag.SelectedTab = selectedTab;
            return this.View("~/Portal/Views/CmsAccount/Account.cshtml");
        }
        
        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult Details([FromBody] SessionRequestModel model)
        {
            var r = this.CreateResponse<CmsAccountModel>();
            // The details are always those of the session's account, so the posted model is not
            // used to choose whose data is loaded; a null result is reported as failure.
            r.Data = CmsAccountHelper.GetDetails(this.RequestContext, this.RequestContext.Account.Id);
            r.Succes = r.Data != null;
            return this.Json(r);
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public virtual IActionResult Details2Fa()
        {
            var r = this.CreateResponse<CmsAccount2FaSetupModel>();
            

            using (var h = EntityHelper.Create())
            {
                var dbAcccount = h.FetchEntity<AccountEntity>(AccountFields.Id == this.RequestContext.Account.Id);
                // An account with no stored secret, or a fetch that returns nothing, falls back to
                // a freshly generated key, which is not saved here; it only becomes active once
                // Details2FaValidate succeeds.
                var secret = dbAcccount?.Secret2Fa;
                var secretKey = secret ?? Login2FaHelper.GenerateRandomKey();

                var dh = new Login2FaHelper(secretKey);
                    // The OTP URI uses one DNS name of the current domain, with the domain's
                    // default DNS sorted first (key 1 versus 2); for entries 5 and 7 where 7 is
                    // the default, 7 is chosen, and with no entries the name is null.
                    r.Data = new CmsAccount2FaSetupModel()
                    {
                        Key = dh.GetKey(this.RequestContext.Account.Id),
                        Account = this.RequestContext.Account.Email,
                        OtpUri = dh.OTPUri(this.RequestContext.Account.Email, this.RequestContext.DomainDnsCache().Where(d=>d.FkDomain==this.RequestContext.Domain.Id).OrderBy(d => d.Id != this.RequestContext.Domain.FkDefaultDns? 2 : 1)?.FirstOrDefault()?.Dns),
                        TTL = dh.RemainingTime()
                    };
                    r.Succes = true;
                return this.Json(r);
                
            }
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public virtual IActionResult Details2FaValidate([FromBody] CmsAccount2FaSetupModel model)
        {
            // Both the typed code and the secret key are required, because verification and
            // storage cannot happen without either.
            if (string.IsNullOrEmpty(model?.Validate ))
            {
                //do not save if its empty
                throw new InvalidRequestException();
            }
            if (string.IsNullOrEmpty(model?.Key?.SecretKey))
            {
                //not save if in this status , wrong
                throw new InvalidRequestException();
            }
            // The returned key must belong to the signed-in account, so a key issued for another
            // account is rejected before it can be bound to this one.
            if (model?.Key?.FkAccount != this.RequestContext.Account.Id)
            {
                throw new InvalidRequestException();
            }
            var r = this.CreateResponse();

            //here do validation.

            var dh = new Login2FaHelper(model.Key.SecretKey);//check if validated correct the sent secret.
            // Only a code that checks out against the posted secret lets Set2Fa store it;
            // otherwise the response carries an error and nothing is saved.
            if (!dh.Verification(model.Validate))
            {
                r.SetError("Validation failed");
            }
            else
            {
                r.Succes=CmsAccountHelper.Set2Fa(this.RequestContext, dh);                
            }
            return this.Json(r);
        }

        [DisableRequestSizeLimit]
        public virtual JsonResult UploadAvatar(List<IFormFile> FileUpload)
        {
            //standard post to server method with files.
            var defaultAvatar =this.RequestContext.Settings().DefaultAvatarSize;
            // With no files the response is returned as created, without touching the avatar.
            if (FileUpload.IsEmpty())
            {
                return this.Json(CreateResponse());
            }

            using var h = EntityHelper.Create();
            //we return json , but we can not set the contenttype of request to application/json since its a form file upload
            var r = GetUploadResult(h, FileUpload, null, defaultAvatar, ThumbnailScaling.Crop, null, true, this.Url);
            if (r.Succes)
            {
                CmsAccountHelper.SaveAvatar(this.RequestContext, r.Data[0].TempFileKey);
            }
            return Json(r);
        }

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult Save([FromBody]SimpleAccountModel model)
        {
            var r = this.CreateResponse<iAccountModel>();
            if (model == null)
            {
                throw new InvalidRequestException();
            }
            // Model validation errors are sent back in the response rather than thrown, so the
            // client can show them.
            if (!this.ModelState.IsValid)
            {
                r.SetError(this.ModelState);
                //possible client error
            }
            else
            {
                r.Data = CmsAccountHelper.SaveAccountByUser(this.RequestContext, model);
                r.Succes = r.Data != null;

                if (r.Succes)
                {
                    // After a successful save the mutation wait handle is signalled; a failed save
                    // leaves it untouched.
                    this.RequestContext.GetService<IMutationHandlerWaitHandler>().Set();
                }
            }
            return this.Json(r);
        }
         

        [AjaxRequest]
        [SessionRequestValidator]
        [SessionUpdate]
        public virtual IActionResult CurrentAccountPWChange([FromBody] SimplePasswordChangeModel model)
        {
            var j = this.CreateResponse();
            if (model == null)
            {
                throw new InvalidRequestException();
            }
            // A password change requires an account bound to the session; without one the request
            // is rejected outright.
            if (!this.RequestContext.Session.HasAccount())
            {
                throw new InvalidRequestException();
            }
            if (!this.ModelState.IsValid)
            {
                j.SetError(this.ModelState);
                //possible client error
            }
            else
            {
                // The new password must pass the configured requirements, and any result other
                // than Ok is thrown using the validation value's name as the message.
                var pwval = this.AccountPasswordHelper.ValidatePasswordRequirements(model.PW1);
                if (pwval != PasswordValidation.Ok)
                {
                    throw new Exception(pwval.ToString());
                }
                using (var h = EntityHelper.Create())
                {
                    j.Succes = this.CmsAccountHelper.SetPassword(h, this.RequestContext.Account, model.PW1);
                }
            }
            return this.Json(j);
        }
    }
}
