using System.Security;
using System.Text;
using System.Xml;

namespace QuaraNo.Common.Extensions
{
    /// <summary>
    /// Writes one XML element as a string. Content that is already markup (elements, CDATA) is
    /// written as it is; any other content is escaped as text.
    /// </summary>
    public static class SimpleXmlTagGenerator
    {
        public static string Create(string tag, string content, bool newLine = false, bool closingTag = false)
        {
            return Create(tag, null, content, newLine, closingTag);
        }

        /// <param name="tag">Element name.</param>
        /// <param name="attributes">Attribute names and values (values are escaped).</param>
        /// <param name="content">Text or markup.</param>
        /// <param name="newLine">Put the content on lines of its own, for nested elements.</param>
        /// <param name="closingTag">Write &lt;tag&gt;&lt;/tag&gt; rather than &lt;tag /&gt; when the content is empty.</param>
        public static string Create(string tag, Dictionary<string, string> attributes, string content, bool newLine = false, bool closingTag = false)
        {
            if (string.IsNullOrWhiteSpace(tag)) throw new ArgumentException("Tag required", nameof(tag));

            var builder = new StringBuilder();
            builder.Append('<').Append(tag);
            if (attributes != null)
            {
                foreach (var attribute in attributes)
                {
                    builder.Append(' ').Append(attribute.Key).Append("=\"").Append(SecurityElement.Escape(attribute.Value ?? "")).Append('"');
                }
            }

            if (string.IsNullOrEmpty(content) && !closingTag)
            {
                return builder.Append(" />").ToString();
            }

            builder.Append('>');
            if (newLine) builder.AppendLine();
            builder.Append(IsMarkup(content) ? content : SecurityElement.Escape(content ?? ""));
            if (newLine) builder.AppendLine();
            return builder.Append("</").Append(tag).Append('>').ToString();
        }

        /// <summary>
        /// True when the content is a well-formed XML fragment holding at least one element or
        /// CDATA section.
        /// </summary>
        private static bool IsMarkup(string content)
        {
            if (string.IsNullOrEmpty(content) || content.IndexOf('<') < 0) return false;

            try
            {
                var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment, DtdProcessing = DtdProcessing.Prohibit };
                using var reader = XmlReader.Create(new StringReader(content), settings);
                var hasMarkup = false;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.CDATA) hasMarkup = true;
                }
                return hasMarkup;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
