using Microsoft.AspNetCore.Http;

namespace QuaraNo.Cms
{
    public static class UriExtensions
    {
        /// <summary>
        /// The same path, query and fragment on the scheme, host and port of the current request.
        /// </summary>
        public static Uri RewriteTo(this Uri uri, HttpRequest request)
        {
            ArgumentNullException.ThrowIfNull(uri);
            if (request == null || !request.Host.HasValue) return uri;

            var builder = new UriBuilder(uri)
            {
                Scheme = request.Scheme,
                Host = request.Host.Host,
                Port = request.Host.Port ?? -1
            };
            return builder.Uri;
        }
    }
}
