using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.Portal
{
    public static class CmsExtenderHtmlExtensions
    {
        /// <summary>
        /// The extension tabs of a location, for a view.
        /// </summary>
        public static List<CmsTabExtension> GetTabExtensions(this IHtmlHelper html, CmsExtenderViewLocation location)
        {
            return html.ViewContext.HttpContext.RequestServices.GetService<ICmsExtenderService>()?.GetTabExtensions(location)
                ?? new List<CmsTabExtension>();
        }

        /// <summary>
        /// For each tab, its reference and its form (the data app.dynamicForm takes, as
        /// Html.DynamicForm writes it), to register on the page.
        /// </summary>
        public static List<CmsTabExtensionForm> GetFormsWithReference(this IEnumerable<CmsTabExtension> extensions, IHtmlHelper html)
        {
            if (extensions == null) return new List<CmsTabExtensionForm>();

            var urlHelper = html.ViewContext.HttpContext.RequestServices.GetRequiredService<IUrlHelperFactory>().GetUrlHelper(html.ViewContext);

            return extensions
                .Where(e => e != null && !string.IsNullOrEmpty(e.Reference) && !string.IsNullOrEmpty(e.ViewPath))
                .Select(e => new CmsTabExtensionForm { Reference = e.Reference, DynamicForm = DynamicFormHelper.Create(urlHelper, e.ViewPath) })
                .ToList();
        }
    }

    /// <summary>
    /// A tab form to register: its reference and the form to load.
    /// </summary>
    public class CmsTabExtensionForm
    {
        [System.Text.Json.Serialization.JsonPropertyName("reference"), Newtonsoft.Json.JsonProperty("reference")]
        public string Reference { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dynamicForm"), Newtonsoft.Json.JsonProperty("dynamicForm")]
        public object DynamicForm { get; set; }
    }
}
