using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// Sliding expiry: a live session counts from this request on again.
    /// </summary>
    public class SessionUpdateAttribute : ActionFilterAttribute
    {
        public SessionUpdateAttribute()
        {
            Order = -1000;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            context.HttpContext.RequestServices.GetService<CmsRequestContext>()?.Session?.Update();
        }
    }
}
