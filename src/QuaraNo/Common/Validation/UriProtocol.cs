using System.Text.RegularExpressions;

namespace QuaraNo.Common.Validation
{
    /// <summary>
    /// Recognises URLs that carry their own protocol ("https://", "mailto:", "tel:") or are
    /// protocol-relative ("//host/path"), as opposed to paths inside the site.
    /// </summary>
    public static class UriProtocol
    {
        private static readonly Regex Pattern = new(@"^\s*([a-z][a-z0-9+.\-]*:|//)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public static bool IsMatch(string url)
        {
            return !string.IsNullOrEmpty(url) && Pattern.IsMatch(url);
        }
    }
}
