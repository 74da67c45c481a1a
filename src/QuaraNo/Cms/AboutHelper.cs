using Microsoft.AspNetCore.Http;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Facts shown on the About page.
    /// </summary>
    public static class AboutHelper
    {
        /// <summary>
        /// The flags the CMS's own cookies are written with: always HttpOnly, Secure on HTTPS.
        /// </summary>
        public static CookieFlags GetCookieSettings(CmsRequestContext requestContext)
        {
            var request = (requestContext as CmsOnlineRequestContext)?.Request;

            return new CookieFlags()
            {
                HttpOnlyCookies = true,
                UseSecureCookie = request?.IsHttps ?? false
            };
        }

        public class CookieFlags
        {
            public bool HttpOnlyCookies { get; set; }
            public bool UseSecureCookie { get; set; }
        }
    }
}
