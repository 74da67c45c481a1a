using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;

namespace QuaraNo.Cms.Html
{
    public static class DynamicFormExtensions
    {
        /// <summary>
        /// A script expression that creates the client object of a form loaded from the server
        /// (app.dynamicForm), ready for .create(), registerForm or $.extend.
        /// </summary>
        public static IHtmlContent DynamicForm(this IHtmlHelper htmlHelper, string viewPath)
        {
            return Script(htmlHelper, DynamicFormHelper.Create(htmlHelper.Url(), viewPath));
        }

        /// <summary>
        /// The same, with the client validation rules of the form's model.
        /// </summary>
        public static IHtmlContent DynamicForm<TModel>(this IHtmlHelper htmlHelper, string viewPath)
        {
            return Script(htmlHelper, DynamicFormHelper.Create(htmlHelper.Url(), viewPath, typeof(TModel)));
        }

        internal static IHtmlContent Script(IHtmlHelper htmlHelper, DynamicFormModel form)
        {
            var builder = new HtmlContentBuilder();
            builder.AppendHtml("app.dynamicForm(");
            builder.AppendHtml(htmlHelper.Serialize(form));
            builder.AppendHtml(")");
            return builder;
        }

        internal static IUrlHelper Url(this IHtmlHelper htmlHelper)
        {
            return htmlHelper.GetService<IUrlHelperFactory>().GetUrlHelper(htmlHelper.ViewContext);
        }
    }
}
