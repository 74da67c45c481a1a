using System.Linq;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Html
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// A menu link with the icon of an icon code (SiteNode.Icon) and the title.
        /// </summary>
        public static IHtmlContent NodeLinkWithIcon(this IHtmlHelper htmlHelper, string url, string title, int icon)
        {
            var a = new TagBuilder("a");
            a.Attributes["href"] = url;
            a.Attributes["title"] = title;
            a.InnerHtml.AppendHtml(FancyButtonExtensions.Icon((FancyButtonIcon)icon));
            var span = new TagBuilder("span");
            span.InnerHtml.Append(title ?? "");
            a.InnerHtml.AppendHtml(span);
            return a;
        }

        public static IHtmlContent NodeLinkWithIcon(this IHtmlHelper htmlHelper, SiteNode node)
        {
            return htmlHelper.NodeLinkWithIcon(htmlHelper.Url().Action(node), node.TitleMenu ?? node.Title, node.Icon);
        }

        /// <summary>
        /// The children of a node as a list of links (the portal's tab bar); the selected node's
        /// entry has the class selected.
        /// </summary>
        public static IHtmlContent NavigationList(this IHtmlHelper htmlHelper, SiteNode parent, int level, SiteNode selected)
        {
            var renderer = htmlHelper.GetService<ICmsNodeNavigationListRenderer>() ?? new CmsNodeNavigationListRenderer();
            return renderer.Render(htmlHelper, parent, level, selected);
        }
    }

    public interface ICmsNodeNavigationListRenderer
    {
        IHtmlContent Render(IHtmlHelper htmlHelper, SiteNode parent, int level, SiteNode selected);
    }

    /// <summary>
    /// Renders ul > li > a for the children the request may open, ordered by Prio.
    /// </summary>
    public class CmsNodeNavigationListRenderer : ICmsNodeNavigationListRenderer
    {
        public virtual IHtmlContent Render(IHtmlHelper htmlHelper, SiteNode parent, int level, SiteNode selected)
        {
            var ul = new TagBuilder("ul");
            ul.Attributes["data-level"] = level.ToString();
            var requestContext = htmlHelper.RequestContext();
            var url = htmlHelper.Url();

            foreach (var node in (parent?.Children ?? new()).Where(n => requestContext == null || n.IsAuthorized(requestContext)).OrderBy(n => n.Prio ?? uint.MaxValue))
            {
                var li = new TagBuilder("li");
                if (node == selected) li.AddCssClass("selected");
                var a = new TagBuilder("a");
                a.Attributes["href"] = url.Action(node);
                a.Attributes["title"] = node.Title;
                a.InnerHtml.Append(node.TitleMenu ?? node.Title ?? "");
                li.InnerHtml.AppendHtml(a);
                ul.InnerHtml.AppendHtml(li);
            }

            return ul;
        }
    }
}
