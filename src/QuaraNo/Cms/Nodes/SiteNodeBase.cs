namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// The content part of a node: what a view renders.
    /// </summary>
    public class SiteNodeBase
    {
        public uint? Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Article { get; set; }

        public string ArticleShort { get; set; }

        public QuaraNo.Cms.Entities.eNodeArticleFormat? ArticleFormat { get; set; }
    }
}
