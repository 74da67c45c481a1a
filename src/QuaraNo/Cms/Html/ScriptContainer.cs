using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// The scripts, stylesheets and client messages the views of one request asked for. The layout
    /// (or the form endpoint, for a form loaded alone) writes them once, scripts of the
    /// eClientScript table in table order, then the others in the order they were added.
    /// </summary>
    public class ScriptContainer
    {
        private readonly List<eClientScript> known = new();
        private readonly List<string> scripts = new();
        private readonly List<string> css = new();
        private readonly Dictionary<string, string> messages = new();

        public ScriptContainer Add(eClientScript script)
        {
            if (script?.Path != null && !known.Contains(script)) known.Add(script);
            return this;
        }

        public ScriptContainer Add(string path)
        {
            if (!string.IsNullOrEmpty(path) && !scripts.Contains(path)) scripts.Add(path);
            return this;
        }

        public ScriptContainer AddCss(string path)
        {
            if (!string.IsNullOrEmpty(path) && !css.Contains(path)) css.Add(path);
            return this;
        }

        public ScriptContainer AddMessage(string key, string text)
        {
            messages[key] = text;
            return this;
        }

        /// <summary>
        /// The script paths in load order, each once.
        /// </summary>
        public IEnumerable<string> Scripts => known.OrderBy(s => s.Order).Select(s => s.Path).Concat(scripts).Distinct();

        public IEnumerable<string> Css => css;

        /// <summary>
        /// The link and script tags, then the registered messages as app.messages entries.
        /// </summary>
        public IHtmlContent Render(IUrlHelper url)
        {
            var sb = new StringBuilder();
            var encoder = HtmlEncoder.Default;

            foreach (var path in Css)
            {
                sb.Append("<link rel=\"stylesheet\" href=\"").Append(encoder.Encode(url.Content(path))).Append("\" />\n");
            }

            foreach (var path in Scripts)
            {
                sb.Append("<script src=\"").Append(encoder.Encode(url.Content(path))).Append("\"></script>\n");
            }

            if (messages.Count > 0)
            {
                var json = JsonConvert.SerializeObject(messages, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });
                sb.Append("<script>window.app = window.app || {}; app.messages = Object.assign(app.messages || {}, ").Append(json).Append(");</script>\n");
            }

            return new HtmlString(sb.ToString());
        }
    }
}
