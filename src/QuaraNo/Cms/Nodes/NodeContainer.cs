using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// The site structure: every node by id and the trees from their roots.
    /// </summary>
    public class NodeContainer
    {
        protected readonly Dictionary<uint, SiteNode> _nodes = new Dictionary<uint, SiteNode>();

        protected readonly List<SiteNode> _rootNodes = new List<SiteNode>();

        public NodeContainer()
        {
        }

        /// <summary>
        /// Builds the container from loose nodes: a node whose parent is not among them is a root.
        /// Children are ordered by Prio, then id.
        /// </summary>
        public NodeContainer(IEnumerable<SiteNode> nodes, Func<SiteNode, uint?> parentId)
        {
            foreach (var node in nodes)
            {
                node.Children = new List<SiteNode>();
                node.Parent = null;
                if (node.Id.HasValue) _nodes[node.Id.Value] = node;
            }

            foreach (var node in _nodes.Values.OrderBy(n => n.Prio ?? uint.MaxValue).ThenBy(n => n.Id))
            {
                if (parentId(node) is uint pkId && pkId != node.Id && _nodes.TryGetValue(pkId, out var parent))
                {
                    node.Parent = parent;
                    parent.Children.Add(node);
                }
                else
                {
                    _rootNodes.Add(node);
                }
            }
        }

        public int Count => _nodes.Count;

        /// <summary>
        /// Every node, in no particular order.
        /// </summary>
        public IEnumerable<SiteNode> FindAllNodes() => _nodes.Values;

        public List<SiteNode> RootNodes => _rootNodes;

        public SiteNode NodeById(uint id)
        {
            return _nodes.TryGetValue(id, out var node) ? node : null;
        }

        public List<SiteNode> GetRootNodes()
        {
            return _rootNodes.ToList();
        }

        public List<SiteNode> GetRootNodes(IDomainEntity domain)
        {
            return _rootNodes.Where(n => n.IsValidForDomain(domain)).ToList();
        }

        /// <summary>
        /// The nodes of the domain whose url is the given path, ignoring case and slashes at
        /// either end. A node whose url matches exactly comes first.
        /// </summary>
        public IEnumerable<SiteNode> FindByUrl(IDomainEntity domain, string url)
        {
            var path = (url ?? string.Empty).Trim('/');

            return _nodes.Values
                .Where(n => n.Url != null && string.Equals(n.Url.Trim('/'), path, StringComparison.OrdinalIgnoreCase))
                .Where(n => domain == null || n.IsValidForDomain(domain))
                .OrderBy(n => n.Url == url ? 0 : 1)
                .ThenBy(n => n.Id);
        }

        /// <summary>
        /// The domain of the branch of a node, when that branch names exactly one.
        /// </summary>
        public uint? FindSingleRootDomain(uint fkNode)
        {
            return NodeById(fkNode)?.FindSingleRootDomain();
        }
    }
}
