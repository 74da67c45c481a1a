/*
 * Two request models for loading more article lists, each extending AutoloadModel with one
 * required nullable key: Id for list autoloads and NodeId for related-article autoloads.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common;
using QuaraNo.Common.Extensions;

namespace QuaraNo.Cms.Portal.Common.ListArticles
{
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using QuaraNo.Cms.Common;
    using QuaraNo.Cms.Entities;
    using QuaraNo.Common;
    using QuaraNo.Orm;
    using QuaraNo.Orm.Entities;

    /// <summary>
    /// Autoload for ListArticles
    /// </summary>
    public class ListArticleAutoloadMoreModel : AutoloadModel
    {
        /// <summary>
        /// Nullable so that a missing value stays null and fails [Required]; a plain uint would
        /// default to zero and pass.
        /// </summary>
        [Required]
        public uint? Id { get; set; }
    }

    /// <summary>
    /// Retrieving "similar" articles from a certain document.
    /// </summary>
    public class ListArticleRelatedAutoloadMoreModel : AutoloadModel
    {
        [Required]
        public uint? NodeId { get; set; }
    }
}
