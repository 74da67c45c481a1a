using System.Collections.Generic;
using System.Reflection;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// The portal's pages: the menu, and the lookups from action, attribute and tab to page.
    /// Only the menu is serialized.
    /// </summary>
    public class PortalNodes
    {
        public List<SiteNode> NavigationNodes { get; set; }

        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public Dictionary<MethodInfo, PortalSiteNode> NodeByMethod { get; set; }

        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public Dictionary<ICmsPortalNodeAttribute, SiteNode> NodeByAttribute { get; set; }

        /// <summary>
        /// The root page of each tab group, by the group's lower-case name.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, SiteNode> TabGroups { get; set; }

        /// <summary>
        /// The root page of the tab group of each page in one.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public Dictionary<SiteNode, SiteNode> GroupByNode { get; set; }
    }
}
