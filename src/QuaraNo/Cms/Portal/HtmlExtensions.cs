using System.Text.RegularExpressions;
using QuaraNo.Cms.Browser;

namespace QuaraNo.Cms.Portal
{
    public static class HtmlExtensions
    {
        // Checked in this order: Edge and Opera also name Chrome, Chrome also names Safari.
        private static readonly (string Family, Regex Pattern)[] browsers =
        {
            ("Edge", new Regex(@"Edg(?:e|A|iOS)?/([\d.]+)")),
            ("Opera", new Regex(@"(?:OPR|Opera)/([\d.]+)")),
            ("Firefox", new Regex(@"(?:Firefox|FxiOS)/([\d.]+)")),
            ("Chrome", new Regex(@"(?:Chrome|CriOS)/([\d.]+)")),
            ("Safari", new Regex(@"Version/([\d.]+).*Safari/")),
            ("Curl", new Regex(@"curl/([\d.]+)")),
        };

        /// <summary>
        /// The browser family and version of the request's user agent; null outside an HTTP
        /// request, Other for an unknown agent.
        /// </summary>
        public static CmsBrowserInfo GetBrowserInfo(CmsRequestContext requestContext)
        {
            var userAgent = (requestContext as CmsOnlineRequestContext)?.Request?.Headers.UserAgent.ToString();
            if (userAgent == null) return null;

            foreach (var (family, pattern) in browsers)
            {
                var match = pattern.Match(userAgent);
                if (match.Success) return new CmsBrowserInfo { Family = family, Version = match.Groups[1].Value };
            }

            return new CmsBrowserInfo { Family = "Other" };
        }
    }
}
