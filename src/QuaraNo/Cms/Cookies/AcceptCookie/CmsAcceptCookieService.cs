/*
 * Stores the visitor's cookie choices as JSON in the session's CookieSettings and reads them back.
 * It gathers optional cookie items from every registered ICmsAcceptCookieSetting. Null means the
 * visitor has not chosen yet.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Cookies.AcceptCookie
{
    /// <summary>
    /// Keeps the cookie choices as JSON with the session; the optional items come from the
    /// registered ICmsAcceptCookieSetting services.
    /// </summary>
    public class CmsAcceptCookieService : ICmsAcceptCookieService
    {
        public virtual CmsAcceptCookieModel GetCurrent(CmsRequestContext requestContext)
        {
            // No context, no session or an empty value all mean no choice has been made.
            var json = requestContext?.Session?.CookieSettings;
            if (string.IsNullOrEmpty(json))
                return null;

            try
            {
                return JsonConvert.DeserializeObject<CmsAcceptCookieModel>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public virtual IEnumerable<ICmsAcceptCookieSetting> GetAcceptCookieSettings(CmsRequestContext requestContext)
        {
            // A null context gives an empty sequence.
            return requestContext?.Services?.GetServices<ICmsAcceptCookieSetting>() ?? Enumerable.Empty<ICmsAcceptCookieSetting>();
        }

        public virtual List<CookieAcceptItem> GetAcceptCookieItems(CmsRequestContext requestContext)
        {
            // Settings that return no item are left out.
            return GetAcceptCookieSettings(requestContext).Select(s => s.AcceptCookieSettings(requestContext)).Where(i => i != null).ToList();
        }

        public virtual void Save(CmsRequestContext requestContext, CmsAcceptCookieModel model)
        {
            // Nothing is stored when there is no session.
            requestContext?.Session?.SetCookieSettings(JsonConvert.SerializeObject(model));
        }
    }
}
