/*
 * Holds a node's fields for editing. Scalar properties map to node fields through NodeField,
 * Profiles and Files are marked EntityProjector, Tags maps through TagField, and ReferenceNode
 * carries no mapping attribute. NodeModelCapabilities decides which of these fields a node of a
 * given content type keeps, with checks named after the same fields.
 */
using System;
using System.Collections.Generic;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A node as the editor loads and saves it, with its profiles, files, tags and reference.
    /// </summary>
    public class NodeModel : NodeModelBase
    {
        [NodeField(NodeFieldIndex.PkId)]
        public uint? PkId { get; set; }

        [NodeField(NodeFieldIndex.Prio)]
        public uint? Prio { get; set; }

        [NodeField(NodeFieldIndex.ContentType)]
        public eNodeContentType? ContentType { get; set; }

        [NodeField(NodeFieldIndex.State)]
        public eNodeState? State { get; set; }

        [NodeField(NodeFieldIndex.Label)]
        public string Label { get; set; }

        [NodeField(NodeFieldIndex.Title)]
        public string Title { get; set; }

        [NodeField(NodeFieldIndex.TitleMenu)]
        public string TitleMenu { get; set; }

        [NodeField(NodeFieldIndex.Description)]
        public string Description { get; set; }

        [NodeField(NodeFieldIndex.Article)]
        public string Article { get; set; }

        /// <summary>
        /// The article of a node whose article is one line, such as the path of a View node.
        /// </summary>
        [NodeField(NodeFieldIndex.Article)]
        public string RelativePathToView { get; set; }

        [NodeField(NodeFieldIndex.ArticleShort)]
        public string ArticleShort { get; set; }

        [NodeField(NodeFieldIndex.ArticleFormat)]
        public eNodeArticleFormat? ArticleFormat { get; set; }

        [NodeField(NodeFieldIndex.Url)]
        public string Url { get; set; }

        [NodeField(NodeFieldIndex.ClassID)]
        public string ClassID { get; set; }

        [NodeField(NodeFieldIndex.Culture)]
        public AvailableCultures? Culture { get; set; }

        [NodeField(NodeFieldIndex.Icon)]
        public int? Icon { get; set; }

        [NodeField(NodeFieldIndex.DontAllowIndexing)]
        public bool? DontAllowIndexing { get; set; }

        [NodeField(NodeFieldIndex.HttpsRequired)]
        public bool? HttpsRequired { get; set; }

        [NodeField(NodeFieldIndex.FkView)]
        public uint? FkView { get; set; }

        /// <summary>
        /// NodeModelCapabilities keeps this field only for Action nodes.
        /// </summary>
        [NodeField(NodeFieldIndex.FkActionUrl)]
        public uint? FkActionUrl { get; set; }

        /// <summary>
        /// The node a LinkToNode node points at.
        /// </summary>
        [NodeField(NodeFieldIndex.FkNodeReference)]
        public uint? FkNode { get; set; }

        [NodeField(NodeFieldIndex.FkDefaultMedia)]
        public uint? FkDefaultMedia { get; set; }

        [NodeField(NodeFieldIndex.DateModified)]
        public DateTime? DateModified { get; set; }

        [EntityProjector]
        public List<NodeProfileModel> Profiles { get; set; }

        /// <summary>
        /// Files and Tags are kept only for the content types in the Media set of
        /// NodeModelCapabilities, which includes Asset and Filesystem.
        /// </summary>
        [EntityProjector]
        public List<NodeFileModel> Files { get; set; }

        [TagField(TagFieldIndex.Tag)]
        public List<string> Tags { get; set; }

        public List<NodeReferenceModel> ReferenceNode { get; set; }
    }
}
