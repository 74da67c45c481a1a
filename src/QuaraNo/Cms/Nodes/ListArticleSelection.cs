namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// Which articles of a list node ViewNodeModel.FindArticles returns.
    /// </summary>
    public enum ListArticleSelection
    {
        /// <summary>Active articles dated up to now, newest first, a page at a time.</summary>
        Paging = 0,
        /// <summary>As Paging; the name used for feeds.</summary>
        DateArticle = 1,
        /// <summary>Every active article, newest first.</summary>
        Latest = 2,
        /// <summary>Also articles whose end date has passed.</summary>
        WithArchive = 3,
    }
}
