using System;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// The script side of the views: required scripts and styles, messages for the client,
    /// serialized values and the selector of the element a script sits in.
    /// </summary>
    public static class HtmlHelperScriptExtensions
    {
        private static readonly JsonSerializerSettings scriptJson = new()
        {
            StringEscapeHandling = StringEscapeHandling.EscapeHtml,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static CmsRequestContext RequestContext(this IHtmlHelper htmlHelper)
        {
            return htmlHelper.GetService<CmsRequestContext>();
        }

        public static T GetService<T>(this IHtmlHelper htmlHelper)
        {
            return htmlHelper.ViewContext.HttpContext.RequestServices.GetService<T>();
        }

        /// <summary>
        /// The container of this request; the outer layout writes it.
        /// </summary>
        public static ScriptContainer ScriptContainer(this IHtmlHelper htmlHelper)
        {
            var items = htmlHelper.ViewContext.HttpContext.Items;
            if (items[typeof(ScriptContainer)] is not ScriptContainer container)
            {
                items[typeof(ScriptContainer)] = container = new ScriptContainer();
            }

            return container;
        }

        /// <summary>
        /// Adds the script to the page; writes nothing.
        /// </summary>
        public static HtmlString RequiresScript(this IHtmlHelper htmlHelper, eClientScript script)
        {
            htmlHelper.ScriptContainer().Add(script);
            return null;
        }

        public static HtmlString RegisterCss(this IHtmlHelper htmlHelper, string path)
        {
            htmlHelper.ScriptContainer().AddCss(path);
            return null;
        }

        /// <summary>
        /// Makes the message available to the client as app.messages.&lt;name&gt;; writes nothing.
        /// </summary>
        public static HtmlString RegisterValidationMessage(this IHtmlHelper htmlHelper, eClientValidationMessages message)
        {
            var messages = htmlHelper.GetService<ClientValidationMessages>() ?? new ClientValidationMessages();
            htmlHelper.ScriptContainer().AddMessage(message.ToString(), messages.Get(message));
            return null;
        }

        /// <summary>
        /// A script string literal with the unknown-error text.
        /// </summary>
        public static IHtmlContent ScriptUnknownError(this IHtmlHelper htmlHelper)
        {
            var messages = htmlHelper.GetService<ClientValidationMessages>() ?? new ClientValidationMessages();
            return htmlHelper.Serialize(messages.Get(eClientValidationMessages.UnknownError));
        }

        /// <summary>
        /// The value as JSON (property names as declared), safe inside a script element.
        /// </summary>
        public static IHtmlContent Serialize(this IHtmlHelper htmlHelper, object value)
        {
            return new HtmlString(JsonConvert.SerializeObject(value, scriptJson));
        }

        /// <summary>
        /// A jQuery selector, without quotes, for the element with this tag that holds the calling
        /// script. A marker is queued for the end of the enclosing form and the selector finds the
        /// form by it, so the form needs no id.
        /// </summary>
        public static IHtmlContent ScriptUID(this IHtmlHelper htmlHelper, string tag = "form")
        {
            tag = string.IsNullOrEmpty(tag) ? "form" : tag;
            // Unique across requests: forms loaded into one page come from different requests.
            var uid = "uid" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var formContext = htmlHelper.ViewContext.FormContext;

            if (formContext.CanRenderAtEndOfForm)
            {
                formContext.EndOfFormContent.Add(new HtmlString("<span hidden data-uid=\"" + uid + "\"></span>"));
            }

            return new HtmlString(tag + ":has(>[data-uid=" + uid + "])");
        }
    }
}
