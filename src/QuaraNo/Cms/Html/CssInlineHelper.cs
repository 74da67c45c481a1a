using PreMailer.Net;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// Moves the style blocks of an HTML mail into style attributes, which mail clients keep.
    /// </summary>
    public class CssInlineHelper
    {
        public virtual string MoveCssInline(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;

            return PreMailer.Net.PreMailer.MoveCssInline(html, removeStyleElements: true, stripIdAndClassAttributes: false).Html;
        }
    }
}
