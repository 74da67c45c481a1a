using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// The options of a select field: given items, or the members of an enum property (valued by
    /// number, as MVC's GetEnumSelectList and the JSON responses do), marked selected from the
    /// current value.
    /// </summary>
    public class SelectListHelper
    {
        public bool IsMultiple(Type type)
        {
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }

        public IEnumerable<SelectListItem> Options(Type type, object value, IEnumerable<SelectListItem> items)
        {
            var selected = Values(value);
            var options = items?.ToList() ?? EnumOptions(type);

            foreach (var option in options)
            {
                if (selected.Contains(option.Value)) option.Selected = true;
            }

            return options;
        }

        private List<SelectListItem> EnumOptions(Type type)
        {
            var itemType = IsMultiple(type) ? (type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault()) : type;
            var nullable = itemType != null && Nullable.GetUnderlyingType(itemType) != null;
            itemType = itemType == null ? null : Nullable.GetUnderlyingType(itemType) ?? itemType;

            var options = new List<SelectListItem>();
            if (itemType == null || !itemType.IsEnum) return options;
            if (nullable && !IsMultiple(type)) options.Add(new SelectListItem("", ""));

            // An enum with alias names lists each value once, under its first name.
            foreach (var field in itemType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var value = Convert.ToInt64(field.GetValue(null)).ToString();
                if (options.Any(o => o.Value == value)) continue;

                var display = field.GetCustomAttribute<DisplayAttribute>()?.GetName();
                options.Add(new SelectListItem(display ?? field.Name, value));
            }

            return options;
        }

        private static HashSet<string> Values(object value)
        {
            var values = value is IEnumerable list && value is not string ? list.Cast<object>() : new[] { value };
            return values.Where(v => v != null).Select(v => v is Enum ? Convert.ToInt64(v).ToString() : v.ToString()).ToHashSet();
        }
    }
}
