/*
 * Turns the visitor's cookie answer into a CmsAcceptCookieModel and saves it through
 * ICmsAcceptCookieService. Accepting everything takes each optional item's Settings value from the
 * service. Custom preferences copy the form's choices. Without the service nothing is saved.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Cookies.AcceptCookie;

namespace QuaraNo.Cms.Cookies
{
    /// <summary>
    /// Stores the visitor's cookie choices with the session (a session is created when needed).
    /// </summary>
    public static class CookieControllerExtensions
    {
        /// <summary>
        /// The visitor accepts all cookies, including every additional item.
        /// </summary>
        public static void SetCookieSettings(this CmsRequestContextControllerBase controller)
        {
            var requestContext = controller.RequestContext;
            var service = requestContext.GetService<ICmsAcceptCookieService>();
            // AdditionalSettings lists every registered item, so all optional cookies count as
            // accepted.
            service?.Save(requestContext, new CmsAcceptCookieModel
            {
                Set = true,
                DisableAnalytics = false,
                AllowSocialMedia = true,
                AdditionalSettings = service.GetAcceptCookieItems(requestContext).Select(i => i.Settings).ToList()
            });
        }

        public static void SetCookiePreferences(this CmsRequestContextControllerBase controller, CookieSettingsModel model)
        {
            // A null model leaves any earlier choice in place.
            if (model == null)
                return;

            var requestContext = controller.RequestContext;
            requestContext.GetService<ICmsAcceptCookieService>()?.Save(requestContext, new CmsAcceptCookieModel
            {
                Set = true,
                DisableAnalytics = !model.AllowAnalytics,
                AllowSocialMedia = model.AllowSocialMedia,
                AdditionalSettings = model.AdditionalSettings?.Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList() ?? new List<string>()
            });
        }
    }
}
