using System.Collections.Generic;

namespace QuaraNo.Cms.Cookies
{
    /// <summary>
    /// The cookie choices as the client sends and reads them.
    /// </summary>
    public class CookieSettingsModel
    {
        public bool Set { get; set; }
        public bool AllowSocialMedia { get; set; }
        public bool AllowAnalytics { get; set; }
        public List<string> AdditionalSettings { get; set; }
    }
}
