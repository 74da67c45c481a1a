using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using QuaraNo.Cms.Logging;
using QuaraNo.Cms.Portal;
using QuaraNo.Cms.Portal.Controllers;

namespace QuaraNo.Cms.Controllers
{
    /// <summary>
    /// Base of the CMS controllers: holds the request context, makes the JSON answers and marks the
    /// portal node of the action as the current one.
    /// </summary>
    public abstract class CmsRequestContextControllerBase : Controller, ICmsPortalController
    {
        public CmsRequestContextControllerBase(CmsRequestContext requestContext)
        {
            RequestContext = requestContext;
        }

        public CmsRequestContext RequestContext { get; protected set; }

        [NonAction]
        public virtual VerboseResponseResult CreateResponse()
        {
            return new VerboseResponseResult();
        }

        [NonAction]
        public virtual VerboseResponseResult<T> CreateResponse<T>()
        {
            return new VerboseResponseResult<T>();
        }

        /// <summary>
        /// Writes an entry to the application log, with the session and account of this request.
        /// </summary>
        [NonAction]
        public virtual void Log(string label, string message, ApplicationLoggingLevel level)
        {
            RequestContext.Logging()?.Log(label, message, level);
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            SetPortalNode(context);
            base.OnActionExecuting(context);
        }

        /// <summary>
        /// The [PortalNode] of the action becomes the request's portal node (navigation, tabs).
        /// </summary>
        protected virtual void SetPortalNode(ActionExecutingContext context)
        {
            if (context.ActionDescriptor is not ControllerActionDescriptor descriptor)
            {
                return;
            }

            var attribute = descriptor.MethodInfo.GetCustomAttributes(false).OfType<ICmsPortalNodeAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                return;
            }

            (RequestContext.GetService<ICmsPortalNodeService>() as ICmsPortalNodeMatchRequestService)?.SetMatchRequest(RequestContext, attribute);
        }
    }
}
