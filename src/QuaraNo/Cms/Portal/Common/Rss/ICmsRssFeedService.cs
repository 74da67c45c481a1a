using System.IO;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal.Common.Rss
{
    /// <summary>
    /// The RSS feed of a domain, written to a file and rebuilt when its content changes.
    /// </summary>
    public interface ICmsRssFeedService
    {
        FileInfo GetOrCreate(CmsRequestContext requestContext);

        FileInfo GetOrCreate(CmsRequestContext requestContext, bool forceUpdate);

        string GetTrackedUrl(CmsRequestContext requestContext, IUrlHelper urlHelper, ArticleModel article, string virtualPath);

        string GetArticleUrl(CmsRequestContext requestContext, IUrlHelper urlHelper, ArticleModel article);
    }
}
