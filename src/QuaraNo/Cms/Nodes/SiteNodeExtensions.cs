using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    public static class SiteNodeExtensions
    {
        /// <summary>
        /// A page of the articles of a list node.
        /// </summary>
        public static List<ArticleModel> GetListArticles(this SiteNode node, ListArticleSelection selection, int page, int size)
        {
            if (node == null) return new List<ArticleModel>();

            using var entityHelper = EntityHelper.Create();
            return ViewNodeModel.FindArticles(entityHelper, node, selection, page, (uint)System.Math.Max(size, 0));
        }

        /// <summary>
        /// The views that are layouts.
        /// </summary>
        public static IEnumerable<NodeViewEntity> LayoutOnly(this IEnumerable<NodeViewEntity> views)
        {
            return views.Where(v => v.ViewType == eNodeViewType.Layout);
        }

        /// <summary>
        /// The views that are action urls.
        /// </summary>
        public static IEnumerable<NodeViewEntity> ActionsOnly(this IEnumerable<NodeViewEntity> views)
        {
            return views.Where(v => v.ViewType == eNodeViewType.ActionUrl || v.ViewType == eNodeViewType.REDIRECT);
        }
    }
}
