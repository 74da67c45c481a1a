using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Nodes
{
    public static class SiteNodeUrlHelperExtensions
    {
        /// <summary>
        /// The url of a node: its own url (app-relative or absolute), else its action.
        /// </summary>
        public static string Action(this IUrlHelper urlHelper, SiteNode node)
        {
            if (node == null) return null;

            if (!string.IsNullOrEmpty(node.Url))
            {
                var url = node.Url;
                if (url.Contains("://") || url.StartsWith("//")) return url;
                if (!url.StartsWith("~/") && !url.StartsWith("/")) url = "~/" + url;

                return urlHelper.Content(url);
            }

            if (!string.IsNullOrEmpty(node.Action))
                return urlHelper.Action(node.Action, node.Controller);

            return null;
        }

        /// <summary>
        /// The absolute url of a node on a host name of the domain.
        /// </summary>
        public static string Canonical(this IUrlHelper urlHelper, CmsRequestContext requestContext, IDomainDnsEntity domainDns, SiteNode node)
        {
            return urlHelper.Canonical(requestContext, domainDns, urlHelper.Action(node));
        }

        /// <summary>
        /// The absolute url of an article on the request's domain.
        /// </summary>
        public static string Canonical(this IUrlHelper urlHelper, CmsRequestContext requestContext, ArticleModel article)
        {
            return urlHelper.Canonical(requestContext, urlHelper.Content(article));
        }

        /// <summary>
        /// The app-relative url of an article.
        /// </summary>
        public static string Content(this IUrlHelper urlHelper, ArticleModel article)
        {
            return urlHelper.Content("~/" + (article?.Url ?? string.Empty).TrimStart('~', '/'));
        }
    }
}
