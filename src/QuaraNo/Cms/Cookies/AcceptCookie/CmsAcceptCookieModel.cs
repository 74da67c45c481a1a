using System.Collections.Generic;

namespace QuaraNo.Cms.Cookies.AcceptCookie
{
    /// <summary>
    /// The visitor's cookie choices: whether one was made (Set), analytics, social media and the
    /// additional items accepted. Before a choice, analytics and social media are off.
    /// </summary>
    public class CmsAcceptCookieModel
    {
        public bool Set { get; set; }
        public bool DisableAnalytics { get; set; } = true;
        public bool AllowSocialMedia { get; set; }
        public List<string> AdditionalSettings { get; set; } = new List<string>();
    }

    /// <summary>
    /// One optional cookie use the visitor can accept; Settings is its key.
    /// </summary>
    public class CookieAcceptItem
    {
        public string Settings { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// A registered service offering an optional cookie use (null when it does not apply to the
    /// request).
    /// </summary>
    public interface ICmsAcceptCookieSetting
    {
        CookieAcceptItem AcceptCookieSettings(CmsRequestContext requestContext);
    }
}
