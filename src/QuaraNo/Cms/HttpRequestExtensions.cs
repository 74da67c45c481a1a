using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;

namespace QuaraNo.Cms
{
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// The full URL of the request.
        /// </summary>
        public static Uri Uri(this HttpRequest request)
        {
            return new Uri(request.GetDisplayUrl());
        }

        /// <summary>
        /// The Referer header as a URL, or null.
        /// </summary>
        public static Uri Referer(this HttpRequest request)
        {
            var referer = request.Headers.Referer.ToString();

            return System.Uri.TryCreate(referer, UriKind.Absolute, out var uri) ? uri : null;
        }

        /// <summary>
        /// The host name of the request, without port.
        /// </summary>
        public static string GetHostname(this HttpRequest request)
        {
            return request.Host.Host;
        }

        public static string UserAgent(this HttpRequest request)
        {
            return request.Headers.UserAgent.ToString();
        }

        /// <summary>
        /// The ETag the client sent (If-None-Match), without quotes; null when none.
        /// </summary>
        public static string GetETag(this HttpRequest request)
        {
            var value = request.Headers.IfNoneMatch.ToString();
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            value = value.Trim();
            if (value.StartsWith("W/", StringComparison.Ordinal))
            {
                value = value.Substring(2);
            }

            return value.Trim('"');
        }

        /// <summary>
        /// The client's address: the first X-Forwarded-For address when the request came through a
        /// proxy, else the connection's.
        /// </summary>
        public static (IPAddress address, bool behindProxy) RemoteIPAddres(this HttpRequest request)
        {
            var forwarded = request.Headers["X-Forwarded-For"].ToString();
            if (!string.IsNullOrEmpty(forwarded))
            {
                var first = forwarded.Split(',').Select(a => a.Trim()).FirstOrDefault();
                if (IPAddress.TryParse(first, out var address))
                {
                    return (address, true);
                }
            }

            return (request.HttpContext.Connection.RemoteIpAddress, false);
        }
    }
}
