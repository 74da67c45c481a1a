/*
 * Builds, from a Razor view, the script call that turns a page element into a list loading its
 * rows page by page. An AutoLoadMoreForm gathers settings through chained calls, each of which
 * returns the same instance. Templates are turned into column descriptions from property
 * expressions or script snippets, and the form view becomes an app.dynamicForm call. Render writes
 * the element expression, .autoLoadMore(, the settings as JSON and the closing bracket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Html
{
    public enum AutoloadMoreLayout
    {
        LIST,
        TABLE,
    }

    public enum AutoLoadMoreTemplateValueType
    {
        Percentage,
        Pixels,
    }

    public enum CssAlign
    {
        Left,
        Center,
        Right,
    }

    public static class AutoLoadMoreFormExtensions
    {
        /// <summary>
        /// A list that loads its rows page by page from an action; element is the script
        /// expression of the list element (for example @&lt;text&gt;$ul&lt;/text&gt;).
        /// </summary>
        public static AutoLoadMoreForm<T> AutoLoadMoreForm<T>(this IHtmlHelper htmlHelper, Func<object, IHtmlContent> element)
        {
            return new AutoLoadMoreForm<T>(htmlHelper, element);
        }
    }

    /// <summary>
    /// Builds the script call element.autoLoadMore({...}): the client posts the AutoloadModel to
    /// url, shows the rows with the templates (columns in the TABLE layout) and opens form when a
    /// row is clicked or, with allowNew, for a new item.
    /// </summary>
    public class AutoLoadMoreForm<T>
    {
        private readonly IHtmlHelper htmlHelper;
        private readonly Func<object, IHtmlContent> element;
        /// <summary>
        /// One Settings object per builder; every chained call changes it, and Render serializes
        /// whatever it holds at that moment.
        /// </summary>
        private readonly Settings settings = new();

        public AutoLoadMoreForm(IHtmlHelper htmlHelper, Func<object, IHtmlContent> element)
        {
            this.htmlHelper = htmlHelper;
            this.element = element;
        }

        /// <summary>
        /// Without this call allowNew is serialized as false.
        /// </summary>
        public AutoLoadMoreForm<T> AllowNew(bool allowNew = true)
        {
            settings.AllowNew = allowNew;
            return this;
        }

        public AutoLoadMoreForm<T> SetUniqueField<TProperty>(Expression<Func<T, TProperty>> field)
        {
            // Stores only the property name; for example x => x.Id gives "Id".
            settings.UniqueField = Name(field);
            return this;
        }

        public AutoLoadMoreForm<T> SetLayout(AutoloadMoreLayout layout)
        {
            // Lowercased so the value matches the "list" default of Settings; TABLE becomes
            // "table".
            settings.Layout = layout.ToString().ToLowerInvariant();
            return this;
        }

        public AutoLoadMoreForm<T> Action<TController>(IUrlHelper url, Expression<Func<TController, object>> action)
            where TController : ControllerBase
        {
            // Resolves the controller action from the expression to a URL string through the
            // IUrlHelper.
            settings.Url = url.Action(action);
            return this;
        }

        /// <summary>
        /// A column showing a property; format names a client formatter (for example datetime).
        /// </summary>
        public AutoLoadMoreForm<T> AddTemplate<TProperty>(Expression<Func<T, TProperty>> field, string title = null, float? width = null,
            string format = null, string cssClass = null, CssAlign? align = null, string emptyText = null, string headerCssClass = null,
            AutoLoadMoreTemplateValueType? widthValueType = null, bool hidden = false, string minWidth = null)
        {
            // Templates are serialized in the order they are added, so call order sets the column
            // order.
            settings.Templates.Add(new Template
            {
                Data = Name(field), Title = title, Width = width, Format = format, CssClass = cssClass, Align = Align(align),
                EmptyText = emptyText, HeaderCssClass = headerCssClass, WidthType = WidthType(widthValueType), Hidden = hidden, MinWidth = minWidth,
            });
            return this;
        }

        /// <summary>
        /// A column drawn by a client function (given as a script expression) that gets the row's
        /// data and returns its content.
        /// </summary>
        public AutoLoadMoreForm<T> AddTemplateControl(Func<object, IHtmlContent> control, string title = null, float? width = null,
            string format = null, string cssClass = null, CssAlign? align = null, AutoLoadMoreTemplateValueType? widthValueType = null,
            bool hidden = false, string minWidth = null)
        {
            settings.Templates.Add(new Template
            {
                Control = new JavascriptExpressionModel(Script(control)), Title = title, Width = width, Format = format, CssClass = cssClass,
                Align = Align(align), WidthType = WidthType(widthValueType), Hidden = hidden, MinWidth = minWidth,
            });
            return this;
        }

        /// <summary>
        /// The form view a row opens.
        /// </summary>
        public AutoLoadMoreForm<T> Form(string viewPath)
        {
            // DynamicFormHelper.Create gets the view path and typeof(T), so the form describes the
            // same model type as the list's templates.
            var form = DynamicFormHelper.Create(htmlHelper.Url(), viewPath, typeof(T));
            // The serialized form object becomes the argument of app.dynamicForm(...), and that
            // call text is what the settings carry.
            settings.Form = new JavascriptExpressionModel("app.dynamicForm(" + htmlHelper.Serialize(form).ToString() + ")");
            return this;
        }

        public IHtmlContent Render()
        {
            var builder = new HtmlContentBuilder();
            // The order matters: element script, then the method call with the settings JSON. With
            // @<text>$ul</text> the output is $ul.autoLoadMore({...}).
            builder.AppendHtml(Script(element));
            builder.AppendHtml(".autoLoadMore(");
            builder.AppendHtml(htmlHelper.Serialize(settings));
            builder.AppendHtml(")");
            return builder;
        }

        /// <summary>
        /// Invokes the Razor template with a null model and writes it through HtmlEncoder.Default.
        /// The surrounding whitespace from the template markup is trimmed, so "\n  $ul\n" becomes
        /// "$ul". A null template or null output gives "".
        /// </summary>
        private static string Script(Func<object, IHtmlContent> template)
        {
            using var writer = new StringWriter();
            template?.Invoke(null)?.WriteTo(writer, HtmlEncoder.Default);
            return writer.ToString().Trim();
        }

        private static string Name<TProperty>(Expression<Func<T, TProperty>> field)
        {
            // Unwraps a conversion first, such as the boxing in x => (object)x.Count, so the
            // member underneath is found.
            var body = field.Body is UnaryExpression unary ? unary.Operand : field.Body;
            // Only the last member is used: x => x.Owner.Name gives "Name". Anything other than a
            // member access, such as a method call, throws ArgumentException.
            return (body as MemberExpression)?.Member.Name ?? throw new ArgumentException("The expression must name a property.");
        }

        /// <summary>
        /// Null stays null so the align key is left out of the JSON; Center gives "center".
        /// </summary>
        private static string Align(CssAlign? align) => align?.ToString().ToLowerInvariant();

        /// <summary>
        /// Every value other than Pixels, null included, gives "%". A width of 25 with no type is
        /// therefore 25 percent.
        /// </summary>
        private static string WidthType(AutoLoadMoreTemplateValueType? type) => type == AutoLoadMoreTemplateValueType.Pixels ? "px" : "%";

        /// <summary>
        /// Null-valued properties are left out of the JSON, while the bool properties are always
        /// written.
        /// </summary>
        [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
        private class Settings
        {
            [JsonProperty("url")] public string Url { get; set; }
            /// <summary>
            /// Defaults to "list" when SetLayout is never called.
            /// </summary>
            [JsonProperty("layout")] public string Layout { get; set; } = "list";
            [JsonProperty("uniqueField")] public string UniqueField { get; set; }
            [JsonProperty("allowNew")] public bool AllowNew { get; set; }
            [JsonProperty("form")] public JavascriptExpressionModel Form { get; set; }
            [JsonProperty("templates")] public List<Template> Templates { get; } = new();
        }

        [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
        private class Template
        {
            [JsonProperty("data")] public string Data { get; set; }
            [JsonProperty("control")] public JavascriptExpressionModel Control { get; set; }
            [JsonProperty("title")] public string Title { get; set; }
            [JsonProperty("width")] public float? Width { get; set; }
            [JsonProperty("widthType")] public string WidthType { get; set; }
            [JsonProperty("minWidth")] public string MinWidth { get; set; }
            [JsonProperty("format")] public string Format { get; set; }
            [JsonProperty("cssClass")] public string CssClass { get; set; }
            [JsonProperty("headerCssClass")] public string HeaderCssClass { get; set; }
            [JsonProperty("align")] public string Align { get; set; }
            [JsonProperty("emptyText")] public string EmptyText { get; set; }
            [JsonProperty("hidden")] public bool Hidden { get; set; }
        }
    }
}
