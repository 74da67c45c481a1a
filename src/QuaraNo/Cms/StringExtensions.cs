using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    /// <summary>
    /// General string helpers. They accept a null string and then return null (or nothing).
    /// </summary>
    public static class StringExtensions
    {
        private static readonly Regex Whitespace = new(@"\s+", RegexOptions.Compiled);
        private static readonly Regex WordSeparators = new(@"[\s,;]+", RegexOptions.Compiled);
        private static readonly Regex Tags = new(@"<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex HiddenHtml = new(@"<(script|style|head|template)\b[^>]*>.*?</\1\s*>|<!--.*?-->", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BlockBreaks = new(@"<\s*(br|/p|/div|/li|/h[1-6]|/tr|/blockquote|/pre|/table|/ul|/ol|hr)\b[^>]*>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex SpacesAroundBreaks = new(@"[ \t]*\n[ \t\n]*", RegexOptions.Compiled);
        private static readonly Regex Spaces = new(@"[ \t\r\f\v]+", RegexOptions.Compiled);

        /// <summary>
        /// Trimmed, with every run of whitespace made one space; null when nothing remains.
        /// </summary>
        public static string Slim(this string value)
        {
            if (value == null) return null;

            var slim = Whitespace.Replace(value, " ").Trim();
            return slim.Length == 0 ? null : slim;
        }

        /// <summary>
        /// A posted value ready for a column: trimmed, null when empty, and cut to the field's
        /// length when a field is given.
        /// </summary>
        public static string NormalizeResponse(this string value, iEntityField field = null)
        {
            if (value == null) return null;

            var trimmed = value.Trim();
            if (trimmed.Length == 0) return null;

            return field is null ? trimmed : trimmed.Max(field);
        }

        /// <summary>
        /// The string cut to the field's column length (no cut when the field has no length).
        /// </summary>
        public static string Max(this string value, iEntityField field)
        {
            var length = field?.Field?.Length ?? 0;
            if (value == null || length <= 0 || value.Length <= length) return value;

            // Never split a surrogate pair.
            var cut = char.IsHighSurrogate(value[length - 1]) ? length - 1 : length;
            return value.Substring(0, cut);
        }

        /// <summary>
        /// The text before the first line break.
        /// </summary>
        public static string FirstLine(this string value)
        {
            if (value == null) return null;

            var end = value.IndexOfAny(new[] { '\r', '\n' });
            return end < 0 ? value : value.Substring(0, end);
        }

        /// <summary>
        /// The words of the text, split on whitespace, commas and semicolons; no empty entries.
        /// </summary>
        public static IEnumerable<string> SplitInWords(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return Array.Empty<string>();

            return WordSeparators.Split(value).Where(w => w.Length > 0).ToList();
        }

        /// <summary>
        /// Letters and digits kept, every run of other characters made one
        /// <paramref name="replacement"/>, none at the start or end ("Hello, world!" gives
        /// "Hello-world"). Accents are removed from letters.
        /// </summary>
        public static string LettersDigitsOnly(this string value, char replacement)
        {
            if (value == null) return null;

            var decomposed = value.Normalize(NormalizationForm.FormD);
            var builder = new StringBuilder(decomposed.Length);
            var pending = false;

            foreach (var c in decomposed)
            {
                var category = CharUnicodeInfo.GetUnicodeCategory(c);
                if (category == UnicodeCategory.NonSpacingMark) continue;

                if (char.IsLetterOrDigit(c))
                {
                    if (pending && builder.Length > 0) builder.Append(replacement);
                    pending = false;
                    builder.Append(c);
                }
                else
                {
                    pending = true;
                }
            }

            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Plain text from HTML: scripts, styles and comments dropped, block ends turned into line
        /// breaks, tags removed, entities decoded, whitespace tidied.
        /// </summary>
        public static string StripHtml(this string html)
        {
            if (html == null) return null;

            var text = HiddenHtml.Replace(html, " ");
            text = BlockBreaks.Replace(text, "\n");
            text = Tags.Replace(text, " ");
            text = WebUtility.HtmlDecode(text);
            text = Spaces.Replace(text.Replace('\u00a0', ' '), " ");
            text = SpacesAroundBreaks.Replace(text, "\n");
            return text.Trim();
        }

        /// <summary>
        /// The text content of XML/XHTML markup: tags removed, entities decoded, whitespace made
        /// single spaces.
        /// </summary>
        public static string StripTags(this string markup)
        {
            if (markup == null) return null;

            var text = Tags.Replace(markup, " ");
            text = WebUtility.HtmlDecode(text);
            return Whitespace.Replace(text, " ").Trim();
        }

        /// <summary>
        /// A time of day or duration from "HH:mm", "HH:mm:ss" or "d.HH:mm:ss"; null when empty or
        /// not valid.
        /// </summary>
        public static TimeSpan? ToTimeSpan(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;

            return TimeSpan.TryParse(value.Trim(), CultureInfo.InvariantCulture, out var result) ? result : null;
        }

        /// <summary>
        /// The enum member with this name (case-insensitive) or number; default(TEnum) when the
        /// text names no member.
        /// </summary>
        public static TEnum To<TEnum>(this string value) where TEnum : struct, Enum
        {
            if (string.IsNullOrWhiteSpace(value)) return default;

            return Enum.TryParse<TEnum>(value.Trim(), true, out var result) && Enum.IsDefined(result) ? result : default;
        }

        /// <summary>
        /// The file at <paramref name="virtualPath"/> ("~/Asset/image/x.png", "/x.png" or "x.png")
        /// below this root directory. The path cannot leave the root.
        /// </summary>
        public static FileInfo FileInfo(this string rootPath, string virtualPath)
        {
            ArgumentNullException.ThrowIfNull(rootPath);

            var relative = (virtualPath ?? "").Trim();
            if (relative.StartsWith("~")) relative = relative.Substring(1);
            relative = relative.Replace('\\', '/').TrimStart('/');

            var root = Path.GetFullPath(rootPath);
            var full = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
            var rootWithSeparator = root.EndsWith(Path.DirectorySeparatorChar) ? root : root + Path.DirectorySeparatorChar;
            if (!full.StartsWith(rootWithSeparator, StringComparison.Ordinal) && full != root)
            {
                throw new ArgumentException("Path leaves the root directory", nameof(virtualPath));
            }

            return new FileInfo(full);
        }
    }
}
