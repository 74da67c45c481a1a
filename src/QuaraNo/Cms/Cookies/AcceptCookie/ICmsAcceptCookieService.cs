using System.Collections.Generic;

namespace QuaraNo.Cms.Cookies.AcceptCookie
{
    public interface ICmsAcceptCookieService
    {
        /// <summary>
        /// The choices stored with the request's session; null without a choice.
        /// </summary>
        CmsAcceptCookieModel GetCurrent(CmsRequestContext requestContext);

        IEnumerable<ICmsAcceptCookieSetting> GetAcceptCookieSettings(CmsRequestContext requestContext);

        /// <summary>
        /// The items of the registered settings that apply to the request.
        /// </summary>
        List<CookieAcceptItem> GetAcceptCookieItems(CmsRequestContext requestContext);

        void Save(CmsRequestContext requestContext, CmsAcceptCookieModel model);
    }
}
