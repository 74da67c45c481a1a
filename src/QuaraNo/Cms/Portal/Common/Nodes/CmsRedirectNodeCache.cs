/*
 * Maps redirect nodes by id to their target URL, so callers can resolve a redirect without
 * querying the database. GetCache hands CacheMethodOutput a loader that reads every activated
 * redirect node, drops rows with an empty Url and keeps the first row for each FkNode. GetUrl
 * looks a node's id up in that dictionary. The constructor registers NodeFields.DateModified as
 * the cache's dependency, and ForceUpdate passes an explicit refresh through to the same cache
 * object.
 */
using System.Linq;
using QuaraNo.Cms;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common.Caching;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    public class CmsRedirectNodeCache : ICmsRedirectNodeCache
    {
        protected CacheMethodOutput<System.Collections.Generic.Dictionary<System.UInt32, RedirectNodeModel>> _cache;

        public virtual System.String GetUrl(CmsRequestContext requestContext, SiteNode node)
        {
            RedirectNodeModel model = default;

            // A null dictionary counts as a miss through the trailing ?? false. node.Id must have
            // a value, because .Value is read before the lookup.
            if (!(GetCache(requestContext)?.TryGetValue(node.Id.Value, out model) ?? false))
            {
                // No redirect found
                return null;
            }

            // Url is never empty here, since the loader filters empty URLs out.
            return model.Url;
        }

        public virtual System.Collections.Generic.Dictionary<System.UInt32, RedirectNodeModel> GetCache(CmsRequestContext requestContext)
        {
            return _cache.GetObject
            (
                () =>
                {
                    using (EntityHelper helper = EntityHelper.Create())
                    {
                        // The projector takes its fields from RedirectNodeModel's attributes, and
                        // FkNode is flagged for grouping.
                        EntityProjector<RedirectNodeModel> projector = EntityProjector<RedirectNodeModel>.CreateFromModel();

                        // Only nodes that are both Activated and of content type Redirect are
                        // read. For example, a deactivated redirect node yields no entry, so
                        // GetUrl returns null for it.
                        Query query = new Query()
                            .SetTable(NodeFields.Table)
                            .AddCondition
                            (
                                NodeFields.State == eNodeState.Activated
                                & NodeFields.ContentType == eNodeContentType.Redirect
                            )
                            .AddGroupingAndFields(projector);

                        // Return the first that is found for each node
                        return projector.Merge(helper, query)
                            .Where(r => !string.IsNullOrEmpty(r.Url))
                            .GroupBy(n => n.FkNode)
                            .ToDictionary(k => k.Key.Value, v => v.First());
                    }
                }
            );
        }

        public virtual void ForceUpdate()
        {
            _cache.ForceUpdate();
        }

        public CmsRedirectNodeCache()
        {
            _cache = new CacheMethodOutput<System.Collections.Generic.Dictionary<System.UInt32, RedirectNodeModel>>
            {
                Dependencies = new System.Collections.Generic.List<iEntityField>
                {
                    NodeFields.DateModified
                }
            };
        }

        /// <summary>
        /// Row shape for the projection. FkNode is nullable, but the dictionary key reads
        /// FkNode.Value, so every row that survives the URL filter needs a node id.
        /// </summary>
        public class RedirectNodeModel
        {
            [EntityProjector(true)]
            [NodeField(NodeFieldIndex.FkNode)]
            public System.UInt32? FkNode { get; set; }

            [NodeField(NodeFieldIndex.Url)]
            public System.String Url { get; set; }
        }
    }
}
