/*
 * A request context tied to an HTTP request, exposing its HttpContext and Request; services go to
 * the base context.
 */
using System;
using Microsoft.AspNetCore.Http;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The context of an HTTP request.
    /// </summary>
    public class CmsOnlineRequestContext : CmsRequestContext
    {
        public CmsOnlineRequestContext(IServiceProvider services, HttpContext httpContext)
            : base(services)
        {
            HttpContext = httpContext;
        }

        public HttpContext HttpContext { get; }

        /// <summary>
        /// Null when no HttpContext was given.
        /// </summary>
        public HttpRequest Request => HttpContext?.Request;
    }
}
