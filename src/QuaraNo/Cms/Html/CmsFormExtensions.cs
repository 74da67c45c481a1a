/*
 * Renders form elements for model properties without MVC's usual validation markup. Field turns
 * the property expression into a ModelExpression and its name. Element builds the tag with the
 * caller's attributes and then sets id, name and data-prop to that name. Each public helper adds
 * the type-specific parts, with values written in invariant culture so the client parses them the
 * same way whatever the server culture is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// Form fields bound by property name: each field has id, name and data-prop set to the
    /// property name, which is how the client's formHandler fills and serializes a form.
    /// </summary>
    public static class CmsFormExtensions
    {
        public static IHtmlContent CmsLabelFor<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression)
        {
            var field = Field(html, expression);
            var label = new TagBuilder("label");
            // for points at field.Name, the same value Element gives the input's id, so label and
            // input match.
            label.Attributes["for"] = field.Name;
            label.InnerHtml.Append(field.Expression.Metadata.GetDisplayName());
            return label;
        }

        public static IHtmlContent CmsTextBox<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var field = Field(html, expression);
            var input = Element(field, "input", htmlAttributes);
            input.Attributes["type"] = "text";
            // data-type="number" marks numeric properties (see IsNumber), for example an int?
            // property.
            if (IsNumber(field.Type)) input.Attributes["data-type"] = "number";
            // Written through Format in invariant culture, so a decimal 1.5 is "1.5" even under a
            // culture that uses a comma.
            input.Attributes["value"] = Format(field.Expression.Model);
            input.TagRenderMode = TagRenderMode.SelfClosing;
            return input;
        }

        public static IHtmlContent CmsPassword<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            // Never writes a value attribute, so a stored password is not sent back in the page.
            var input = Element(Field(html, expression), "input", htmlAttributes);
            input.Attributes["type"] = "password";
            input.TagRenderMode = TagRenderMode.SelfClosing;
            return input;
        }

        public static IHtmlContent CmsTextarea<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var field = Field(html, expression);
            var textarea = Element(field, "textarea", htmlAttributes);
            // A null model gives an empty textarea instead of failing in Append.
            textarea.InnerHtml.Append(Format(field.Expression.Model) ?? "");
            return textarea;
        }

        public static IHtmlContent CmsCheckBox<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var field = Field(html, expression);
            var input = Element(field, "input", htmlAttributes);
            input.Attributes["type"] = "checkbox";
            // value is always "true"; checked is added only when the model is exactly true, so
            // false and a null bool? both render unchecked.
            input.Attributes["value"] = "true";
            if (field.Expression.Model is true) input.Attributes["checked"] = "checked";
            input.TagRenderMode = TagRenderMode.SelfClosing;
            return input;
        }

        /// <summary>
        /// A date field; the value is written as yyyy-MM-dd.
        /// </summary>
        public static IHtmlContent CmsDate<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var field = Field(html, expression);
            var input = Element(field, "input", htmlAttributes);
            input.Attributes["type"] = "date";
            input.Attributes["data-type"] = "date";
            // A DateTime? with a value also matches here, because a boxed nullable holds its
            // DateTime. A null date leaves value out.
            if (field.Expression.Model is DateTime date) input.Attributes["value"] = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            input.TagRenderMode = TagRenderMode.SelfClosing;
            return input;
        }

        /// <summary>
        /// A select; a list or array property makes it multiple. Without items, an enum property
        /// gets its members as options, other properties an empty list the client fills.
        /// </summary>
        public static IHtmlContent CmsDropDownList<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            return html.CmsDropDownList(expression, null, htmlAttributes);
        }

        public static IHtmlContent CmsDropDownList<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, IEnumerable<SelectListItem> items, object htmlAttributes = null)
        {
            var field = Field(html, expression);
            var select = Element(field, "select", htmlAttributes);
            // Uses SelectListHelper from the request services if one is registered, otherwise a
            // new default instance.
            var helper = html.GetService<SelectListHelper>() ?? new SelectListHelper();

            if (helper.IsMultiple(field.Type)) select.Attributes["multiple"] = "multiple";

            // Options builds the list from the property type, the current value and the given
            // items. The overload without items passes null.
            foreach (var item in helper.Options(field.Type, field.Expression.Model, items))
            {
                var option = new TagBuilder("option");
                // A null Value or Text becomes "", so every option has a value attribute and a
                // text.
                option.Attributes["value"] = item.Value ?? "";
                if (item.Selected) option.Attributes["selected"] = "selected";
                option.InnerHtml.Append(item.Text ?? "");
                select.InnerHtml.AppendHtml(option);
            }

            return select;
        }

        /// <summary>
        /// An empty list for a collection property; the client's itemList fills it.
        /// </summary>
        public static IHtmlContent CmsUnsortedList<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var ul = Element(Field(html, expression), "ul", htmlAttributes);
            ul.AddCssClass("list");
            return ul;
        }

        /// <summary>
        /// An image field; the client sets src from the value (a string value is the src).
        /// </summary>
        public static IHtmlContent CmsImage<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var field = Field(html, expression);
            var img = Element(field, "img", htmlAttributes);
            // name is removed because an img is not a form field, while id and data-prop stay so
            // the client can still bind it.
            img.Attributes.Remove("name");
            // An empty string is treated like null and leaves src out.
            if (field.Expression.Model is string src && src.Length > 0) img.Attributes["src"] = src;
            img.Attributes["alt"] = field.Expression.Metadata.GetDisplayName();
            img.TagRenderMode = TagRenderMode.SelfClosing;
            return img;
        }

        /// <summary>
        /// A div for a value the client shows in its own way (for example a QR code).
        /// </summary>
        public static IHtmlContent CmsDiv<TModel, TResult>(this IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression, object htmlAttributes = null)
        {
            var div = Element(Field(html, expression), "div", htmlAttributes);
            // name is removed as for the image; only id and data-prop identify the div.
            div.Attributes.Remove("name");
            return div;
        }

        private record FieldInfo(string Name, Type Type, ModelExpression Expression);

        /// <summary>
        /// Name is the ModelExpression's name, the dotted property path, so x =&gt; x.Address.City
        /// gives "Address.City". Type is the declared TResult, not the runtime type of the value.
        /// </summary>
        private static FieldInfo Field<TModel, TResult>(IHtmlHelper<TModel> html, Expression<Func<TModel, TResult>> expression)
        {
            var provider = html.GetService<ModelExpressionProvider>();
            var modelExpression = provider.CreateModelExpression(html.ViewData, expression);
            return new FieldInfo(modelExpression.Name, typeof(TResult), modelExpression);
        }

        private static TagBuilder Element(FieldInfo field, string tag, object htmlAttributes)
        {
            var element = new TagBuilder(tag);
            // The caller's attributes are merged first, with underscores turned into dashes
            // (data_x gives data-x). Setting id, name and data-prop afterwards overwrites any
            // values the caller passed for them.
            element.MergeAttributes(HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes), true);
            element.Attributes["id"] = field.Name;
            element.Attributes["name"] = field.Name;
            element.Attributes["data-prop"] = field.Name;
            return element;
        }

        private static bool IsNumber(Type type)
        {
            // Nullable types are unwrapped first, so int? counts as int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Counts built-in numeric types such as int, long and double, plus decimal; bool,
            // char, string and enums are not numbers here.
            return !type.IsEnum && (type.IsPrimitive && type != typeof(bool) && type != typeof(char) || type == typeof(decimal));
        }

        private static string Format(object value)
        {
            // null stays null so callers can leave the attribute out. DateTime uses the sortable
            // "s" pattern (yyyy-MM-ddTHH:mm:ss). Other IFormattable values, numbers and enums
            // included, use the invariant culture, and anything else uses ToString().
            return value switch
            {
                null => null,
                DateTime date => date.ToString("s", CultureInfo.InvariantCulture),
                IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
        }
    }
}
