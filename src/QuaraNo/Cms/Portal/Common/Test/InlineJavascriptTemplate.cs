/*
 * Builds a JSON object for inline script use. OnRenderViewDone wraps a Razor template delegate as
 * a JavascriptExpressionModel, and Render serializes the whole object with Newtonsoft into an
 * HtmlString that is output without encoding. The IHtmlHelper extension just creates an empty
 * instance for a view to chain on.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using QuaraNo.Cms.Portal.Common.Test;
using System.Text;

namespace QuaraNo.Cms.Portal.Common.Test
{
    public class InlineJavascriptTemplate
    {

        [JsonProperty("renderViewDone")]
        private JavascriptExpressionModel renderViewDone;

        public InlineJavascriptTemplate OnRenderViewDone(Func<dynamic, Microsoft.AspNetCore.Mvc.Razor.HelperResult> template)
        {
            // Returns this so calls chain; calling it again replaces the earlier template.
            this.renderViewDone = JavascriptExpressionModel.Create(template);
            return this;
        }

        /// <summary>
        /// Serializes this object with Newtonsoft; the private template field is written as
        /// renderViewDone.
        /// </summary>
        public HtmlString Render()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(JsonConvert.SerializeObject(this));

            return new HtmlString(builder.ToString());
        }
    }

    public static class InlineJavascriptTemplateHtmlHelperExtensions
    {
        public static InlineJavascriptTemplate CreateInlineJavascriptTemplate(this IHtmlHelper htmlHelper)
        {
            return new InlineJavascriptTemplate();
        }
    }  
}
