/*
 * Razor helper that writes the current domain's pre-rendered init snippet, taken from the
 * service's cache rather than rendered per request.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    public static class ServiceWorkerExtensions
    {
        /// <summary>
        /// Caching variation 
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static HtmlString ServiceWorkerInitScriptCached(this IHtmlHelper html)
        {
            var requestContext = html.RequestContext();
            ICmsServiceWorkerService cmsServiceWorkerService  = html.GetService<ICmsServiceWorkerService>();
            var domainServiceWorkerCacheModel = cmsServiceWorkerService.ServiceWorkerDomainCache(requestContext);

            // The cached InitView is wrapped without encoding. A domain with no cache entry yields
            // an HtmlString around null instead of throwing.
            return new HtmlString(domainServiceWorkerCacheModel?.InitView);
        }


    }
}
