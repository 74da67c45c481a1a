/*
 * Flat article model whose properties are bound to node columns through NodeField attributes, to
 * tags through TagField, and to attached files through EntityProjector. Data-annotation attributes
 * mark the fields that validation requires: node id, title, article date, article format, state
 * and url. Their nullable value types let Required detect a value that was never supplied, instead
 * of accepting a default zero or enum value.
 */
using System;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common;
using QuaraNo.Common.Extensions;

namespace QuaraNo.Cms.Portal.Common.ListArticles
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using QuaraNo.Cms.Entities;
    using QuaraNo.Orm;
    using QuaraNo.Orm.Entities;

    public class ListArticleModel
    {

        #region Base model

        /// <summary>
        /// Id carries EntityProjector(true) as well as its node field mapping, while NodeId maps
        /// the primary-key field and is the one marked required.
        /// </summary>
        [EntityProjector(true)]
        [NodeField(NodeFieldIndex.Id)]
        public uint? Id { get; set; }

        [Required]
        [NodeField(NodeFieldIndex.PkId)]
        public uint? NodeId { get; set; }

        // the default media is excluded from packages
        [System.Runtime.Serialization.IgnoreDataMember]
        [NodeField(NodeFieldIndex.FkFileDefault)]
        public uint? FkDefaultMedia { get; set; }

        [NodeField(NodeFieldIndex.Label)]
        public string Label { get; set; }

        [Required]
        [NodeField(NodeFieldIndex.Title)]
        public string Title { get; set; }

        [NodeField(NodeFieldIndex.Description)]
        public string Description { get; set; }

        [NodeField(NodeFieldIndex.ClassId)]
        public string ClassID { get; set; }

        [Required]
        [NodeField(NodeFieldIndex.DateArticle)]
        public DateTime? DateArticle { get; set; }

        [NodeField(NodeFieldIndex.DateEnd)]
        public DateTime? DateEnd { get; set; }

        [NodeField(NodeFieldIndex.Article)]
        public string Article { get; set; }

        /// <summary>
        /// Optional short version which can be used to substitute the original article.
        /// </summary>
        [NodeField(NodeFieldIndex.ArticleShort)]
        public string ArticleShort { get; set; }

        /// <summary>
        /// Extension is stored as well
        /// </summary>
        [Required]
        [NodeField(NodeFieldIndex.FormatArticle)]
        public eNodeArticleFormat? ArticleFormat { get; set; }

        /// <summary>
        /// State of the node. Publish = Published
        /// </summary>
        [Required]
        [NodeField(NodeFieldIndex.State)]
        public eNodeState? State { get; set; }

        /// <summary>
        /// Url is mapped to the per-language path field, carries the cmsurl data type, and must
        /// pass UniqueDomainPath as well as Required.
        /// </summary>
        [Required]
        [DataType("cmsurl")]
        [NodeField(NodeFieldIndex.PathPerLanguage)]
        [UniqueDomainPath()]
        public string Url { get; set; }

        /// <summary>
        /// Tags is read through TagField rather than NodeField, so it is not one of the node
        /// columns.
        /// </summary>
        [TagField(TagFieldIndex.Tags)]
        public List<string> Tags { get; set; }


        /// <summary>
        /// Files has no node field index; its EntityProjector attribute marks it as a nested list
        /// of NodeFileModel entries.
        /// </summary>
        [EntityProjector()]
        public List<NodeFileModel> Files { get; set; }

        /// <summary>
        /// Possible login account
        /// </summary>
        [NodeField(NodeFieldIndex.FkAccountEditor)]
        public uint? FkAccountEditor { get; set; }
        #endregion

    }
}
