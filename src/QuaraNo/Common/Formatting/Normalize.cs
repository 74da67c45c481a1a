using QuaraNo.Common.Validation;

namespace QuaraNo.Common.Formatting
{
    public static class Normalize
    {
        /// <summary>
        /// A relative URL path as stored for a node: trimmed, backslashes as slashes, no repeated,
        /// leading or trailing slashes ("/news//2024/" gives "news/2024"); null when nothing
        /// remains. An absolute URL ("https://...") is only trimmed.
        /// </summary>
        public static string UrlPath(string path)
        {
            if (path == null) return null;
            if (UriProtocol.IsMatch(path)) return path.Trim();

            var parts = path.Trim().Replace('\\', '/')
                .Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            return parts.Length == 0 ? null : string.Join('/', parts);
        }
    }
}
