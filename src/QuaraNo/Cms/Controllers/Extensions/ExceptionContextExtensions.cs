using System.Linq;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;

namespace QuaraNo.Cms.Controllers.Extensions
{
    public static class ExceptionContextExtensions
    {
        /// <summary>
        /// The failed action is one called by script ([AjaxRequest]) or the request asks for JSON,
        /// so the error must be answered as JSON.
        /// </summary>
        public static bool ValidateRequiresAjaxResponse(this ExceptionContext context)
        {
            if (context == null)
            {
                return false;
            }

            if (context.ActionDescriptor is ControllerActionDescriptor descriptor)
            {
                if (descriptor.MethodInfo.GetCustomAttributes(typeof(AjaxRequestAttribute), true).Any()
                    || descriptor.ControllerTypeInfo.GetCustomAttributes(typeof(AjaxRequestAttribute), true).Any())
                {
                    return true;
                }
            }

            var request = context.HttpContext?.Request;
            if (request == null)
            {
                return false;
            }

            return request.Headers["X-Requested-With"] == "XMLHttpRequest"
                || request.Headers.Accept.ToString().Contains("application/json");
        }
    }
}
