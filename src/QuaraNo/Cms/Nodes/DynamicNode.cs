using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A node stored in the database. ListNode is its list settings row when the node holds a
    /// list of articles.
    /// </summary>
    public class DynamicNode : SiteNode
    {
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public NodeListEntity ListNode { get; set; }
    }
}
