using Markdig;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace QuaraNo.Cms.MarkdownParser
{
    /// <summary>
    /// Renders the markdown of articles to HTML (Markdig, with its common extensions). Works
    /// without a view: the Html helper and view context may be null.
    /// </summary>
    public class CmsMarkdownHelper
    {
        protected readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();

        public virtual string Parse(IHtmlHelper html, CmsRequestContext requestContext, ViewContext viewContext, string markdown, uint? fkNode)
        {
            if (string.IsNullOrEmpty(markdown))
                return string.Empty;

            return Markdown.ToHtml(markdown, Pipeline);
        }
    }
}
