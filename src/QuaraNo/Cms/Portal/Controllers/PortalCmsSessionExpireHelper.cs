using System;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Builds the response sent when a signed-in user's session has expired. Methods are virtual so
    /// rendering and handling can be overridden.
    /// </summary>
    public class PortalCmsSessionExpireHelper
    {
        /// <summary>
        ///     Return an view result that contains the status of the expired session. If succesfull a 
        ///     <see cref="SessionExpiredRestoreActivity" /> is created with a storage model. If that's the case a encrypted key is 
        ///     provided in the view result. If a session restore process is enaled a the restore url is provided along side with 
        ///     the error message.
        /// </summary>
        public virtual VerboseResponseResult HandleSessionExpired(CmsRequestContext requestContext, Exception ex)
        {
            var defaultViews = requestContext.CmsDefaultViews();
            var settings = requestContext.Settings();
            var m = new SignInExpiredModel();
            // Succes stays false in every path here; only the error message, restore data and
            // rendered page are filled in.
            var r = new SessionExpireRestoreResult() { Succes = false, Error = ex.Message };

            // When no restore activity is stored, or its save fails, sre stays unset and no
            // restore key is sent.
            var restoreActivity = requestContext.Storage<SessionExpiredRestoreActivity>();

            // If save is succesfull a key is created and stored in the result and model.
            if (restoreActivity != null && restoreActivity.Save(requestContext))
            {
                var restoreKey = new SessionExpiredRestoreKeyModel()
                {
                    I = restoreActivity.Id,
                    R = restoreActivity.Random
                };

                m.sre = requestContext.EncryptedKey().EncryptObject(restoreKey);
            }
            // The restore url is set only when auto-restore is enabled and a restore path is
            // configured; otherwise it is null.
            r.RestoreUrl = settings.SessionAutoRestore.GetValueOrDefault() && !string.IsNullOrEmpty(defaultViews.LoginRestorePath) ? 
                requestContext.GetService<IUrlHelper>().Content(defaultViews.LoginRestorePath) : null;
            r.ExpireHtml = RenderView(requestContext, defaultViews.SessionExpireView, m);
            // Copied after rendering so the view and the result carry the same key.
            r.sre = m.sre;

            return r;
        }

        public virtual string RenderView(CmsRequestContext requestContext, string view, object model)
        {
            // Blocks on the async render through Result.
            return requestContext.GetService<IViewRenderService>().RenderToStringAsync(view, model).Result;
        }
    }
}
