/*
 * Serves serviceworker.js per domain, using the domain's cache name as ETag so an unchanged worker
 * costs only a 304. The script body comes from the service's cached model for the current request.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Portal.Common.ServiceWorker;

namespace QuaraNo.Cms.Portal.Controllers {
    public class CmsServiceWorkerController : CmsControllerBase {
        public readonly ICmsServiceWorkerService ServiceWorkerService;

        public CmsServiceWorkerController(CmsRequestContext requestContext, ICmsServiceWorkerService serviceWorkerService) : base(requestContext) {
            ServiceWorkerService = serviceWorkerService;
        }

        [HttpGet]
        [Route("serviceworker.js")]
        public ActionResult ServiceWorker() {
            string cacheName = ServiceWorkerService.CacheName(this.RequestContext.Domain);
            string etag = Request.GetETag();
            // Equal ETag and cache name means the browser already holds the current script, so 304
            // is sent with no body.
            if (etag != null && etag.Length > 0 && etag == cacheName) {
                Response.StatusCode = StatusCodes.Status304NotModified;
                return new EmptyResult();
            }

            // no-cache lets the browser store the script but makes it revalidate on every load,
            // which is what sends the ETag back here.
            Response.Headers.CacheControl = "no-cache";
            Response.Headers.Append("ETag", cacheName);

            var cacheModel = ServiceWorkerService.ServiceWorkerDomainCache(RequestContext);
            // A null cache model leaves Content null while the status is still 200.
            return new ContentResult {
                Content = cacheModel?.ServiceWorkerView,
                ContentType = "text/javascript",
                StatusCode = StatusCodes.Status200OK
            };
        }
    }
}
