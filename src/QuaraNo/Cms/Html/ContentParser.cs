using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.BBCode.TagSets.CmsTagset;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// Renders article content in a view; subclasses decide how links are written through the
    /// BBCode context they create.
    /// </summary>
    public class ContentParser
    {
        public IHtmlHelper HtmlHelper { get; }

        public ContentParser(IHtmlHelper htmlHelper)
        {
            HtmlHelper = htmlHelper;
        }

        /// <summary>
        /// The context the BBCode of an article is rendered with: relative links, no paragraphs.
        /// </summary>
        public virtual BBCodeCmsContext CreateBBCodeContext(uint? fkNode, ArticleModel articleModel)
        {
            return new BBCodeCmsContext
            {
                FkNode = fkNode,
                HtmlHelper = HtmlHelper
            };
        }
    }
}
