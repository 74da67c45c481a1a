using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// What a node view renders: the node, its content, its view and the layout around it.
    /// </summary>
    public class ViewNodeModel
    {
        public readonly CmsRequestContext RequestContext;

        public ViewNodeModel(CmsRequestContext requestContext)
        {
            RequestContext = requestContext;
        }

        public SiteNode Node { get; set; }

        /// <summary>
        /// The node's content, loaded from the database.
        /// </summary>
        public SiteNodeBase Content { get; set; }

        public string Article => Content?.Article;

        public string Title => Content?.Title ?? Node?.Title;

        /// <summary>
        /// The node's own view; null when the profile or the default view decides.
        /// </summary>
        public NodeViewEntity View { get; set; }

        /// <summary>
        /// The layout path: the domain's default layout until a profile sets another.
        /// </summary>
        public string Layout { get; set; }

        /// <summary>
        /// Builds the model of a node for the request: content, view and default layout.
        /// </summary>
        public static ViewNodeModel Create(CmsRequestContext requestContext, SiteNode node)
        {
            var model = new ViewNodeModel(requestContext) { Node = node };

            if (node == null || node is RedirectNode) return model;

            var views = requestContext.NodeViewCache();
            if (node.FkView is uint fkView)
                model.View = views.FirstOrDefault(v => v.Id == fkView);

            if (requestContext.Domain?.FkLayoutDefault is uint fkLayout)
                model.Layout = views.FirstOrDefault(v => v.Id == fkLayout)?.ViewPath;

            model.Content = model.OverrideNode(node);

            return model;
        }

        /// <summary>
        /// The content of a node, read from the database; a node defined in code gives its
        /// title only.
        /// </summary>
        public virtual SiteNodeBase OverrideNode(SiteNode node)
        {
            if (node?.Id is not uint id || node is StaticSiteNode || node is RedirectNode)
                return new SiteNodeBase { Id = node?.Id, Title = node?.Title };

            using var entityHelper = EntityHelper.Create();
            var entity = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == id);
            if (!entity.Exists())
                return new SiteNodeBase { Id = node.Id, Title = node.Title };

            return new SiteNodeBase
            {
                Id = entity.Id,
                Title = entity.Title ?? node.Title,
                Description = entity.Description,
                Article = entity.Article,
                ArticleShort = entity.ArticleShort,
                ArticleFormat = entity.ArticleFormat,
            };
        }

        /// <summary>
        /// The articles under a list node, newest first. page starts at 1; a null size returns
        /// them all. from and until limit DateArticle.
        /// </summary>
        public static List<ArticleModel> FindArticles(EntityHelper entityHelper, SiteNode node, ListArticleSelection selection,
            int page = 1, uint? size = null, DateTime? from = null, DateTime? until = null)
        {
            if (node?.Id == null) return new List<ArticleModel>();

            var projector = EntityProjector<ArticleModel>.CreateFromModel();
            var query = ArticleQuery(node.Id.Value, selection, from, until)
                .AddGroupingAndFields(projector);

            var articles = projector.Merge(entityHelper, query);

            if (size.HasValue)
                articles = articles.Skip(Math.Max(page - 1, 0) * (int)size.Value).Take((int)size.Value).ToList();

            return articles;
        }

        /// <summary>
        /// The articles under a list node as nodes of the structure, hung under the list node.
        /// </summary>
        public static List<DynamicNode> FindArticleNodes(EntityHelper entityHelper, DynamicNode node, ListArticleSelection selection, int page, int size)
        {
            if (node?.Id == null) return new List<DynamicNode>();

            var entities = entityHelper.FetchCollection<NodeEntity>(ArticleQuery(node.Id.Value, selection, null, null));

            return entities
                .Skip(Math.Max(page - 1, 0) * size)
                .Take(size)
                .Select(e => (DynamicNode)new TempArticleNode(e, node))
                .ToList();
        }

        protected static Query ArticleQuery(uint fkList, ListArticleSelection selection, DateTime? from, DateTime? until)
        {
            var now = DateTime.Now;

            var query = new Query(NodeFields.Table)
                .AddCondition(NodeFields.PkId == fkList)
                .AddCondition(NodeFields.ContentType == eNodeContentType.Article)
                .AddCondition(NodeFields.State == eNodeState.Active)
                .AddOrder(NodeFields.DateArticle, OrderByDirection.Descending)
                .AddOrder(NodeFields.Id, OrderByDirection.Descending);

            if (selection != ListArticleSelection.Latest)
                query.AddCondition(NodeFields.DateArticle <= (until ?? now));

            if (until.HasValue && selection == ListArticleSelection.Latest)
                query.AddCondition(NodeFields.DateArticle <= until.Value);

            if (from.HasValue)
                query.AddCondition(NodeFields.DateArticle >= from.Value);

            if (selection != ListArticleSelection.WithArchive)
                query.AddCondition(NodeFields.DateEnd == null | NodeFields.DateEnd > now);

            return query;
        }
    }
}
