using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// Forms the client loads by id: a view path gets a fixed id (a hash of the path), and only
    /// paths that a view has named this way can be loaded through the DynamicForm endpoint.
    /// </summary>
    public static class DynamicFormHelper
    {
        private static readonly ConcurrentDictionary<string, string> paths = new(StringComparer.Ordinal);

        /// <summary>
        /// The id of the form view at the path; it stays the same across restarts.
        /// </summary>
        public static string ViewPathID(string viewPath)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(viewPath));
            var id = "f" + Convert.ToHexString(hash, 0, 10).ToLowerInvariant();
            paths[id] = viewPath;
            return id;
        }

        /// <summary>
        /// The view path of a known id, or null.
        /// </summary>
        public static string ViewPath(string viewPathId)
        {
            return viewPathId != null && paths.TryGetValue(viewPathId, out var path) ? path : null;
        }

        /// <summary>
        /// What the client needs to load the form: its id, the endpoint and the validation rules of
        /// the model's data annotations (required, length, range, e-mail).
        /// </summary>
        public static DynamicFormModel Create(IUrlHelper url, string viewPath, Type model = null)
        {
            var id = ViewPathID(viewPath);
            return new DynamicFormModel
            {
                ViewPathID = id,
                Url = url.Action(nameof(DynamicFormController.Form), "DynamicForm", new { id }),
                Rules = model == null ? null : Rules(model),
            };
        }

        private static Dictionary<string, Dictionary<string, object>> Rules(Type model)
        {
            var rules = new Dictionary<string, Dictionary<string, object>>();

            foreach (var property in model.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var rule = new Dictionary<string, object>();
                foreach (var attribute in property.GetCustomAttributes<ValidationAttribute>())
                {
                    switch (attribute)
                    {
                        case RequiredAttribute: rule["required"] = true; break;
                        case StringLengthAttribute length: rule["maxlength"] = length.MaximumLength; if (length.MinimumLength > 0) rule["minlength"] = length.MinimumLength; break;
                        case MaxLengthAttribute max: rule["maxlength"] = max.Length; break;
                        case MinLengthAttribute min: rule["minlength"] = min.Length; break;
                        case RangeAttribute range: rule["min"] = range.Minimum; rule["max"] = range.Maximum; break;
                        case EmailAddressAttribute: rule["email"] = true; break;
                    }
                }

                if (rule.Count > 0) rules[property.Name] = rule;
            }

            return rules.Count > 0 ? rules : null;
        }
    }

    /// <summary>
    /// A form the client loads (serialized as the argument of app.dynamicForm).
    /// </summary>
    public class DynamicFormModel
    {
        [JsonProperty("viewPathId")]
        public string ViewPathID { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("rules", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, Dictionary<string, object>> Rules { get; set; }
    }
}
