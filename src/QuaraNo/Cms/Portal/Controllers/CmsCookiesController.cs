/*
 * Ajax endpoints that read and change a visitor's cookie consent. All preference endpoints first
 * make sure a session exists, then store a CookieSettingsModel through SetCookiePreferences and
 * answer with the current settings plus the list of accept-cookie items built from
 * ICmsAcceptCookieService. SetCookiePrefsAll consents to every item's Settings, SetCookiePrefsNone
 * to none, and SetCookiePrefs takes the model from the request body. SetCookieAccepted only calls
 * SetCookieSettings and returns a bare success response.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Cms.Requests;

namespace QuaraNo.Cms.Portal.Controllers
{
    public class CmsCookiesController : CmsControllerBase
    {
        public readonly ICmsAcceptCookieService CmsAcceptCookieService;

        public CmsCookiesController(CmsRequestContext requestContext,
                                    ICmsAcceptCookieService cmsAcceptCookieService)
            : base(requestContext)
        {
            this.CmsAcceptCookieService = cmsAcceptCookieService;
        }

        [AjaxRequest]
        public virtual JsonResult SetCookieAccepted()
        {
            // Unlike the preference endpoints, this one creates no session and returns no
            // settings.
            this.SetCookieSettings();

            var response = CreateResponse();
            response.Succes = true;
            return Json(response);
        }

        [AjaxRequest]
        public virtual JsonResult SetCookiePrefs([FromBody] CookieSettingsModel model)
        {
            // The session is opened before storing so the preferences have somewhere to live.
            if(!RequestContext.Session.HasSession())
            {
                RequestContext.Session.SetSession();
            }

            this.SetCookiePreferences(model);
            return GetCurrentCookieSettings();
        }

        [AjaxRequest]
        public virtual JsonResult SetCookiePrefsAll()
        {
            if (!RequestContext.Session.HasSession())
            {
                RequestContext.Session.SetSession();
            }

            var model = new CookieSettingsModel
            {
                Set = true,
                AllowSocialMedia = true,
                AllowAnalytics = true,
                AdditionalSettings = GetAcceptCookieItems()?.Select(c => c.Settings).ToList()
            };

            this.SetCookiePreferences(model);
            return GetCurrentCookieSettings();
        }

        [AjaxRequest]
        public virtual JsonResult SetCookiePrefsNone()
        {
            if (!RequestContext.Session.HasSession())
            {
                RequestContext.Session.SetSession();
            }

            var model = new CookieSettingsModel
            {
                Set = true,
                AllowSocialMedia = false,
                AllowAnalytics = false,
                AdditionalSettings = new List<string>() //empty
            };

            this.SetCookiePreferences(model);
            return GetCurrentCookieSettings();
        }

        [AjaxRequest]
        public virtual JsonResult GetCookiePrefs()
        {
            if(!RequestContext.Session.HasSession())
            {
                RequestContext.Session.SetSession();
            }

            return GetCurrentCookieSettings();
        }

        /// <summary>
        /// Returns null when the service has no settings; each setting is converted per request and
        /// null conversions are dropped, so three settings with one null result give two items.
        /// </summary>
        protected List<CookieAcceptItem> GetAcceptCookieItems()
        {
            var acceptCookieSettings = CmsAcceptCookieService.GetAcceptCookieSettings(RequestContext);
            if(acceptCookieSettings == null)
            {
                return null;
            }

            return acceptCookieSettings
                .Select(s => s.AcceptCookieSettings(RequestContext))
                .Where(s => s != null)
                .ToList();
        }

        protected virtual JsonResult GetCurrentCookieSettings()
        {
            var responseJson = CreateResponse();
            // Data is the stored settings and FormData.cookies the item list, which is null when
            // the service returns nothing.
            responseJson.Data = GetCookieSettings(RequestContext);
            responseJson.Succes = true;

            var acceptItems = GetAcceptCookieItems();
            responseJson.FormData = new
            {
                cookies = acceptItems
            };

            return Json(responseJson);
        }

        /// <summary>
        /// Set is true only when the accept cookie is present and the stored settings say Set;
        /// AllowAnalytics is the inverse of DisableAnalytics, so a stored DisableAnalytics of false
        /// reports true.
        /// </summary>
        public static CookieSettingsModel GetCookieSettings(CmsRequestContext requestContext)
        {
            var settings = requestContext.CookieSettings();
            return new CookieSettingsModel
            {
                Set = requestContext.HasAcceptCookie() && settings.Set,
                AllowAnalytics = !settings.DisableAnalytics,
                AllowSocialMedia = settings.AllowSocialMedia,
                AdditionalSettings = new List<string>().AddNotNull(settings.AdditionalSettings)
            };
        }
    }
}
