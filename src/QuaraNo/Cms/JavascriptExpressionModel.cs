using System;
using System.IO;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Mvc.Razor;
using Newtonsoft.Json;

namespace QuaraNo.Cms
{
    /// <summary>
    /// A piece of script (a variable, a function) that is written as it is where a JSON value
    /// would go, so settings serialized for the client can hold functions.
    /// </summary>
    [JsonConverter(typeof(JavascriptExpressionModelConverter))]
    public class JavascriptExpressionModel
    {
        public string Expression { get; }

        public JavascriptExpressionModel(string expression)
        {
            Expression = expression;
        }

        /// <summary>
        /// From a Razor template (@&lt;text&gt;...&lt;/text&gt;), rendered now.
        /// </summary>
        public static JavascriptExpressionModel Create(Func<dynamic, HelperResult> template)
        {
            if (template == null) return null;

            using var writer = new StringWriter();
            template(null).WriteTo(writer, HtmlEncoder.Default);
            return new JavascriptExpressionModel(writer.ToString().Trim());
        }

        public override string ToString() => Expression;

        private class JavascriptExpressionModelConverter : JsonConverter<JavascriptExpressionModel>
        {
            public override bool CanRead => false;

            public override void WriteJson(JsonWriter writer, JavascriptExpressionModel value, JsonSerializer serializer)
            {
                if (string.IsNullOrWhiteSpace(value?.Expression)) writer.WriteNull();
                else writer.WriteRawValue(value.Expression);
            }

            public override JavascriptExpressionModel ReadJson(JsonReader reader, Type objectType, JavascriptExpressionModel existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
