using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Filters;

namespace QuaraNo.Cms.Controllers
{
    /// <summary>
    /// Removes the model errors of the named fields before the action runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class IgnoreModelErrorsAttribute : ActionFilterAttribute
    {
        public IgnoreModelErrorsAttribute(params string[] fields)
        {
            Fields = fields ?? new string[0];
        }

        public string[] Fields { get; }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var modelState = context.ModelState;
            foreach (var key in modelState.Keys.ToList())
            {
                // A key is the field name, or the field name after a model prefix ("model.Name").
                var field = key.Contains('.') ? key.Substring(key.LastIndexOf('.') + 1) : key;
                if (Fields.Any(f => string.Equals(f, key, StringComparison.OrdinalIgnoreCase) || string.Equals(f, field, StringComparison.OrdinalIgnoreCase)))
                {
                    modelState.Remove(key);
                }
            }
        }
    }
}
