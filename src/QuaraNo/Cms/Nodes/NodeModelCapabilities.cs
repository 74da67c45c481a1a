/*
 * Answers, for each node field, whether a content type keeps it: each method is named after a
 * field and tests the type against one of four type sets or against single types. A null content
 * type keeps nothing, since every check needs a value. The sets overlap: Regular is a page, has a
 * text article and has media, while View has only a one-line article.
 */
using System.Collections.Generic;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// Which fields a node of a content type keeps when it is saved. A field a type does not
    /// use is stored empty.
    /// </summary>
    public static class NodeModelCapabilities
    {
        // Pages: served at their own url with a view.
        private static readonly HashSet<eNodeContentType> Pages = new HashSet<eNodeContentType>
        {
            eNodeContentType.Regular, eNodeContentType.Article, eNodeContentType.List, eNodeContentType.UrlList,
            eNodeContentType.Container, eNodeContentType.Category, eNodeContentType.DynamicContent,
            eNodeContentType.Filesystem, eNodeContentType.Search, eNodeContentType.Node, eNodeContentType.Url,
            eNodeContentType.Robots, eNodeContentType.Cron,
        };

        // Types whose article is one line: a path or a target.
        private static readonly HashSet<eNodeContentType> SingleLine = new HashSet<eNodeContentType>
        {
            eNodeContentType.View, eNodeContentType.Redirect, eNodeContentType.Hyperlink, eNodeContentType.Link,
            eNodeContentType.LOCALIZATION,
        };

        // Types with a text article.
        private static readonly HashSet<eNodeContentType> Articles = new HashSet<eNodeContentType>
        {
            eNodeContentType.Regular, eNodeContentType.Article, eNodeContentType.List, eNodeContentType.UrlList,
            eNodeContentType.Container, eNodeContentType.Category, eNodeContentType.DynamicContent,
        };

        // Types with files and tags.
        private static readonly HashSet<eNodeContentType> Media = new HashSet<eNodeContentType>
        {
            eNodeContentType.Regular, eNodeContentType.Article, eNodeContentType.List, eNodeContentType.Category,
            eNodeContentType.DynamicContent, eNodeContentType.Asset, eNodeContentType.Filesystem,
        };

        /// <summary>
        /// The HasValue test is what makes a null type false in every set-based check.
        /// </summary>
        private static bool In(HashSet<eNodeContentType> set, eNodeContentType? contentType) => contentType.HasValue && set.Contains(contentType.Value);

        /// <summary>
        /// Action nodes have a url but aren't pages, so Url is true for them while RequiresView is
        /// false.
        /// </summary>
        public static bool Url(eNodeContentType? contentType) => In(Pages, contentType) || contentType == eNodeContentType.Action;

        public static bool DontAllowIndexing(eNodeContentType? contentType) => In(Pages, contentType);

        public static bool HttpsRequired(eNodeContentType? contentType) => In(Pages, contentType);

        public static bool RequiresView(eNodeContentType? contentType) => In(Pages, contentType);

        public static bool ArticleFormat(eNodeContentType? contentType) => In(Articles, contentType);

        /// <summary>
        /// Article and ArticleSingleLine use sets with no member in common, so a type never keeps
        /// both forms; Asset and Robots keep neither.
        /// </summary>
        public static bool Article(eNodeContentType? contentType) => In(Articles, contentType);

        public static bool ArticleSingleLine(eNodeContentType? contentType) => In(SingleLine, contentType);

        public static bool ArticleShort(eNodeContentType? contentType) => In(Articles, contentType);

        public static bool ActionUrl(eNodeContentType? contentType) => contentType == eNodeContentType.Action;

        /// <summary>
        /// Only these three types keep the referenced node id.
        /// </summary>
        public static bool FkNodeReference(eNodeContentType? contentType) =>
            contentType == eNodeContentType.LinkToNode || contentType == eNodeContentType.Alias || contentType == eNodeContentType.Reference;

        /// <summary>
        /// Every typed node keeps the fields from here down to Profiles.
        /// </summary>
        public static bool State(eNodeContentType? contentType) => contentType.HasValue;

        public static bool Title(eNodeContentType? contentType) => contentType.HasValue;

        public static bool TitleMenu(eNodeContentType? contentType) => contentType.HasValue;

        public static bool Description(eNodeContentType? contentType) => contentType.HasValue;

        public static bool Profiles(eNodeContentType? contentType) => contentType.HasValue;

        /// <summary>
        /// Asset and Filesystem keep files and tags without any text article, while Container and
        /// UrlList have a text article but no files or tags.
        /// </summary>
        public static bool Files(eNodeContentType? contentType) => In(Media, contentType);

        public static bool Tags(eNodeContentType? contentType) => In(Media, contentType);
    }
}
