namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// How a node's url relates to the urls of the other nodes (SiteStructureHelper
    /// .ValidateUniquePathForDomain). Only DomainConflictPath stops a save.
    /// </summary>
    public enum eNodesTreeConflictType
    {
        /// <summary>No other node uses the url.</summary>
        None = 0,
        /// <summary>Another node of the same domain uses the url.</summary>
        DomainConflictPath = 1,
        /// <summary>Another node uses the url on another domain.</summary>
        DomainPathSame = 2,
        /// <summary>The url starts with the url of another node.</summary>
        TreePathConflictChildPath = 3,
        /// <summary>The url of another node starts with this url.</summary>
        TreePathConflictNode = 4,
        /// <summary>A node without a domain uses the url.</summary>
        TreePathSame = 5,
    }
}
