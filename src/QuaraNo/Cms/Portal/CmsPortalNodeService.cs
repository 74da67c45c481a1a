/*
 * Builds the portal navigation tree from public instance methods of portal controller types, and
 * matches requests to nodes in that tree. NodeContainer gets the tree from CachePortalNodes,
 * passing Create as the builder. Create gets the controller types from a list cached under a lock
 * and turns each method with a PortalNodeAttribute into a PortalSiteNode. It then indexes the
 * nodes by method and by attribute, groups visible nodes into ordered navigation groups, and links
 * nodes that share a tab group under one root. SetMatchRequest reads that tree and stores the
 * matched node and its tabs in the request context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.EndPoints;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Cms.Portal.Common.PortalHelper;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Common;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal
{
    public class CmsPortalNodeService : ICmsPortalNodeService, ICmsPortalNodeMatchRequestService
    {
        public readonly CmsApplicationInfo ApplicationInfo;

        protected virtual CacheMethodOutput<PortalNodes> CachePortalNodes { get; } = new CacheMethodOutput<PortalNodes>();

        protected virtual ConcurrentBag<Assembly> assemblies { get; } = [];

        /// <summary>
        /// Stays null until the first FindAllControllerBaseTypes call fills it.
        /// </summary>
        protected List<Type> _CacheControllerBaseTypes;

        public CmsPortalNodeService(CmsApplicationInfo applicationInfo)
        {
            ApplicationInfo = applicationInfo;
        }

        public virtual PortalNodes NodeContainer => CachePortalNodes.GetObject(Create);

        public virtual void RegisterAssembly(Assembly assembly) { assemblies.Add(assembly); }

        public virtual List<Assembly> RegisteredAssemblies() { return [.. assemblies]; }

        public virtual List<Type> FindAllControllerBaseTypes()
        {
            // Double-checked locking: the outer check skips the lock once the list exists, and the
            // inner check stops a second thread that also saw null from scanning again.
            if (_CacheControllerBaseTypes == null) lock (this) if (_CacheControllerBaseTypes == null)
                        _CacheControllerBaseTypes = FindAllControllerBaseTypesIncludingAssemblies();

            return _CacheControllerBaseTypes;
        }

        public virtual List<Type> FindAllControllerBaseTypesIncludingAssemblies()
        {
            var types = TypeResolveHelper.ResolveAssignableFrom<ICmsPortalController>();

            var list = TypeResolveHelper.FindTypesInAssemblies<ICmsPortalController>();
            types.AddRange(list);
            // Distinct drops any type that both lookups returned.
            return types.Distinct().ToList();
        }

        public virtual PortalNodes Create()
        {
            var groups = new Dictionary<CmsPageGroup, List<SiteNode>>();
            var portalNodes = new PortalNodes()
            {
                NavigationNodes = [],
                NodeByMethod = [],
                NodeByAttribute = [],
                TabGroups = [],
                GroupByNode = []
            };
            var nodeList = new List<PortalSiteNode>();

            var types = FindAllControllerBaseTypes().Distinct();

            foreach (var type in types)
            {
                // Public instance methods include inherited ones, so a base controller's actions
                // appear under each derived controller type.
                var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance);

                foreach (var method in methods)
                {
                    var node = ValidateActionForNavigation(type, method, ApplicationInfo.ApplicationProfile);
                    if (node != null)
                    {
                        nodeList.AddNotNull(node);

                        portalNodes.NodeByMethod.AddOrReplace(method, node);
                        // If a later method's attribute compares equal to an earlier key, the
                        // later node replaces the earlier one in the index, but both stay in
                        // nodeList.
                        portalNodes.NodeByAttribute.AddOrReplace(node.PortalNodeAttribute, node);
                    }
                }
            }

            foreach (var node in nodeList)
            {
                // Hidden nodes are left out of navigation groups but stay in the indexes and in
                // tab groups.
                if (node.HideFromPortalNavigation == true)
                    continue;

                var grouping = node.NavigationGrouping;
                // Nodes without a navigation group never reach NavigationNodes.
                if (grouping != null)
                {
                    var group = grouping.GetValueOrDefault();
                    if (groups.ContainsKey(group))
                        groups[group].Add(node);
                    else
                        groups.Add(group, [node]);
                }
            }

            // Keys are lowercased, so "Users" and "users" form one group; a null or empty TabGroup
            // excludes the node.
            var tabGroups = from n in nodeList where n.TabGroup?.Length > 0 group n by n.TabGroup.ToLowerInvariant();
            foreach (var tabGroup in tabGroups)
            {
                // The root is the visible node with the lowest Prio, where a missing Prio counts
                // as 1. Example: A (Prio null) and B (Prio 2) give A, since 1 beats 2. If every
                // node in the group is hidden, the group is skipped.
                var root = (from n in tabGroup where !n.HideFromPortalNavigation orderby n.Prio.GetValueOrDefault(1) select n).FirstOrDefault();
                if (root != null)
                {
                    // Children include the root itself; every other member gets the root as
                    // Parent, and the list is sorted by the same Prio rule.
                    root.Children = tabGroup.Select(n =>
                                     {
                                         if (!ReferenceEquals(n, root))
                                             n.Parent = root;
                                         return n;
                                     }).Cast<SiteNode>().OrderBy(n => n.Prio.GetValueOrDefault(1)).ToList();
                    portalNodes.TabGroups[tabGroup.Key] = root;
                    foreach (var n in root.Children)
                        portalNodes.GroupByNode[n] = root;
                }
            }

            // Groups are ordered by the numeric value of CmsPageGroup; within a group, nodes keep
            // the order in which they were found.
            foreach (var items in (from c in groups orderby (int)c.Key select c.Value))
            {
                portalNodes.NavigationNodes.AddRange(items);
            }

            return portalNodes;
        }

        protected virtual PortalSiteNode ValidateActionForNavigation(Type controllerType, MethodInfo method, CmsApplicationProfile applicationProfile)
        {
            if (method.HasAttribute<ObsoleteAttribute>()) return null;

            // Passing false reads only attributes declared on this method, not on methods it
            // overrides.
            var attr = method.GetCustomAttribute<PortalNodeAttribute>(false);
            if (attr == null) return null;

            var envGuard = method.GetCustomAttribute<DebugOrBetaEnvironmentAttribute>(false);
            // The guard is checked against the profile passed in, so a disallowed environment
            // drops the node while the tree is built.
            if (envGuard != null)
                if (!envGuard.AccessAllowed(applicationProfile)) return null;

            var name = controllerType.Name;
            // Strips a trailing "controller" in any case, 10 being its length: "UserController"
            // becomes "User", giving the Url "~/User/Index".
            if (name.EndsWith("controller", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 10);

            // An attribute on the method wins over one on the controller; if neither exists, the
            // node has no authorization attribute or role.
            var authAttribute = method.GetCustomAttributes<AuthorizationRequiredAttribute>(true)?.FirstOrDefault();
            authAttribute ??= controllerType.GetTypeInfo().GetCustomAttributes<AuthorizationRequiredAttribute>(true).FirstOrDefault();

            return new PortalSiteNode
            {
                TitleMenu = attr.Name,
                Title = attr.Name,
                Icon = (int)attr.Icon,

                Action = method.Name,
                Controller = name,
                NavigationGrouping = attr.Group,
                TabGroup = attr.Tabgroup,
                Url = "~/" + name + "/" + method.Name,
                PortalNodeAttribute = attr,
                AuthorizationAttribute = authAttribute,
                AuthorizationRole = authAttribute?.Role,
                State = eNodeState.Online,
                ContentType = eNodeContentType.MvcUrl,
                HideFromPortalNavigation = attr.Hide,
                Prio = attr.Order > 0 ? (uint?)attr.Order : null,
            };
        }

        public virtual void SetMatchRequest(CmsRequestContext requestContext, ICmsPortalNodeAttribute attribute)
        {
            SiteNode viewNode = null;
            CmsPortalNodeViewHelper portalNode = null;
            var container = this.NodeContainer;

            // An unknown attribute leaves portalNode null, and that null is still stored, which
            // replaces any node set earlier for this request.
            if (container.NodeByAttribute.TryGetValue(attribute, out viewNode))
            {
                portalNode = new CmsPortalNodeViewHelper
                {
                    Node = viewNode
                };

                if (container.GroupByNode.TryGetValue(viewNode, out var gr))
                {
                    // Tabs include the node's own root. Sorting on the raw nullable Prio puts
                    // nodes without Prio first here, unlike the rule in Create.
                    portalNode.Tabs = [.. gr.Children.OrderBy(n => n.Prio)];
                }
            }

            requestContext.PortalNode(portalNode);
        }
    }
}
