/*
 * A resource filter that ends the request with 404 before the action runs unless the profile is
 * Debug or Beta. AccessAllowed is virtual, so a subclass can widen or narrow the profiles. Nothing
 * happens after the action.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Controllers
{
    /// <summary>
    /// The action exists only in the Debug and Beta profiles; elsewhere it answers 404 and its
    /// portal node is dropped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class DebugOrBetaEnvironmentAttribute : Attribute, IResourceFilter
    {
        public virtual bool AccessAllowed(CmsApplicationProfile applicationProfile)
        {
            return applicationProfile == CmsApplicationProfile.Debug || applicationProfile == CmsApplicationProfile.Beta;
        }

        public void OnResourceExecuting(ResourceExecutingContext context)
        {
            var applicationInfo = context.HttpContext.RequestServices.GetService<CmsApplicationInfo>();
            // A missing CmsApplicationInfo counts as not allowed. Setting Result stops the
            // pipeline before model binding and the action.
            if (applicationInfo == null || !AccessAllowed(applicationInfo.ApplicationProfile))
            {
                context.Result = new NotFoundResult();
            }
        }

        public void OnResourceExecuted(ResourceExecutedContext context)
        {
        }
    }
}
