using System;

namespace QuaraNo.Cms.Controllers
{
    /// <summary>
    /// Marks an action called by script: its errors are answered as JSON, and it is left out of
    /// the site's URL lists.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class AjaxRequestAttribute : Attribute
    {
    }
}
