using System;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace QuaraNo.Cms.BBCode.TagSets.CmsTagset
{
    /// <summary>
    /// What the content parser needs to render the BBCode of one article: where it is shown and
    /// how its links are written.
    /// </summary>
    public class BBCodeCmsContext
    {
        public uint? FkNode { get; set; }
        public IHtmlHelper HtmlHelper { get; set; }
        public CmsRequestContext RequestContext { get; set; }

        /// <summary>
        /// Links are written with scheme and host (e.g. for a feed read elsewhere).
        /// </summary>
        public bool AbsoluteUrls { get; set; }

        /// <summary>
        /// Absolute links open in a new window.
        /// </summary>
        public bool AbsoluteUrlTarget { get; set; }

        /// <summary>
        /// Blank-line separated text becomes paragraphs.
        /// </summary>
        public bool CreateParagraphs { get; set; }

        /// <summary>
        /// Rewrites each link's URL; null leaves them as they are.
        /// </summary>
        public Func<BBCodeCmsContext, string, string> DoSomethingWithUrl { get; set; }
    }
}
