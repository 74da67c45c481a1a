/*
 * Describes an article by its node fields: each property names, through NodeField, the
 * NodeFieldIndex it maps to, and the model holds no other data. All values except Id are nullable,
 * so a field that is unset can stay null. Id is the only property that also carries
 * EntityProjector, here with the argument true.
 */
using System;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// An article of a list node, as feeds, the search index and list views read it.
    /// </summary>
    public class ArticleModel
    {
        [EntityProjector(true)]
        [NodeField(NodeFieldIndex.Id)]
        public uint Id { get; set; }

        /// <summary>The list node the article belongs to.</summary>
        [NodeField(NodeFieldIndex.PkId)]
        public uint? PkId { get; set; }

        [NodeField(NodeFieldIndex.Title)]
        public string Title { get; set; }

        [NodeField(NodeFieldIndex.Description)]
        public string Description { get; set; }

        [NodeField(NodeFieldIndex.Article)]
        public string Article { get; set; }

        [NodeField(NodeFieldIndex.ArticleShort)]
        public string ArticleShort { get; set; }

        [NodeField(NodeFieldIndex.ArticleFormat)]
        public eNodeArticleFormat? ArticleFormat { get; set; }

        [NodeField(NodeFieldIndex.Url)]
        public string Url { get; set; }

        [NodeField(NodeFieldIndex.State)]
        public eNodeState? State { get; set; }

        [NodeField(NodeFieldIndex.DateArticle)]
        public DateTime? DateArticle { get; set; }

        [NodeField(NodeFieldIndex.DateEnd)]
        public DateTime? DateEnd { get; set; }

        [NodeField(NodeFieldIndex.FkDefaultMedia)]
        public uint? FkDefaultMedia { get; set; }

        [NodeField(NodeFieldIndex.DateModified)]
        public DateTime? DateModified { get; set; }
    }
}
