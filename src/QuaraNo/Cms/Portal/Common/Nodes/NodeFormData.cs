/*
 * Builds and caches one NodeFormData object that bundles the lookup lists used around nodes. In a
 * single EntityHelper scope it loads primary domains ordered by description and all DNS entries
 * ordered by DNS name. Authorizations and cultures come from the request context's caches, turned
 * into KeyValueModel pairs and sorted by label. Node views are loaded once and split by type, and
 * icons come from the CmsIconContainer service. The result sits in a CacheMethodOutput whose
 * dependencies are modification-date fields, and ForceUpdate forwards to that cache.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Nodes;
using QuaraNo.Common;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Schedular;
using QuaraNo.Common.Threading;
using QuaraNo.Cms.EndPoints;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.HtmlExtensions;
using QuaraNo.Common.Extensions;
using System.Net;
using QuaraNo.Orm.Entities;
using QuaraNo.Orm;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    public class NodeFormData
    {
        public List<QuaraNo.Cms.Nodes.SimpleDomainModel> Domains { get; set; }

        public List<QuaraNo.Cms.Nodes.SimpleDomainDnsModel> DomainsDns { get; set; }

        public List<KeyValueModel<uint>> Authorization { get; set; }

        public List<KeyValueModel<uint>> Culture { get; set; }

        public List<NodeDefinedViewModel> Views { get; set; }

        public List<NodeDefinedViewModel> Layout { get; set; }

        public List<NodeDefinedViewModel> Actions { get; set; }

        public Dictionary<int, string> Icons { get; set; }


        public bool? AuthStructureEditor { get; set; }

        public bool? AuthContentEditor { get; set; }

        public List<eNodeContentType> ContentTypes { get; set; }
    }

    /// <summary>
    /// Implements ICacheControl so that callers can discard the cached NodeFormData through
    /// ForceUpdate.
    /// </summary>
    public class NodeFormDataCache : ICacheControl
    {
        protected CacheMethodOutput<NodeFormData> _cacheFormData;

        /// <summary>
        /// The factory lambda is handed to GetObject on every call. Whichever request context
        /// triggers a rebuild supplies the authorization, culture and icon data that the cached
        /// object then holds for later callers.
        /// </summary>
        public virtual NodeFormData GetFormDataCache(CmsRequestContext requestContext)
        {
            return _cacheFormData.GetObject(() =>
            {

                using (EntityHelper entityHelper = EntityHelper.Create())
                {

                    NodeFormData ret = new NodeFormData();

                    EntityProjector<SimpleDomainModel> domainProjection = EntityProjector<SimpleDomainModel>.CreateFromModel();
                    // Only domains with the Primary role are listed, sorted by their description.
                    Query domainQuery = new Query()
                        .SetTable(DomainFields.Table)
                        .AddCondition(DomainFields.Role == DomainRole.Primary)
                        .AddOrder(DomainFields.Description)
                        .AddGroupingAndFields(domainProjection);
                    ret.Domains = domainProjection.Merge(entityHelper, domainQuery);


                    EntityProjector<SimpleDomainDnsModel> domainDnsProjection = EntityProjector<SimpleDomainDnsModel>.CreateFromModel();
                    Query domainDnsQuery = new Query()
                        .SetTable(DomainDnsFields.Table)
                        .AddOrder(DomainDnsFields.Dns)
                        .AddGroupingAndFields(domainDnsProjection);
                    ret.DomainsDns = domainDnsProjection.Merge(entityHelper, domainDnsQuery);


                    //Authorizations
                    ret.Authorization = requestContext.AuthorizationCache().Select(a => new KeyValueModel<uint>(a.Id, a.Label)).OrderBy(a => a.Label).ToList();
                    ret.Culture = requestContext.CultureCache().Select(a => new KeyValueModel<uint>(a.Id, a.Culture)).OrderBy(a => a.Label).ToList();


                    //Views
                    EntityProjector<NodeDefinedViewModel> viewProjection = EntityProjector<NodeDefinedViewModel>.CreateFromModel();
                    Query viewQuery = new Query()
                        .SetTable(NodeViewFields.Table)
                        .AddOrder(NodeViewFields.Description)
                        .AddGroupingAndFields(viewProjection);
                    // Views are read in one query and split in memory by ViewType: Content goes to
                    // Views, Page to Layout, and Script to Actions. A view of any other type
                    // appears in none of the three lists.
                    List<NodeDefinedViewModel> views = viewProjection.Merge(entityHelper, viewQuery);


                    ret.Views = views.Where(v => v.ViewType == eNodeViewType.Content).ToList();
                    ret.Layout = views.Where(v => v.ViewType == eNodeViewType.Page).ToList();
                    ret.Actions = views.Where(v => v.ViewType == eNodeViewType.Script).ToList();


                    //Icons
                    CmsIconContainer iconContainer = requestContext.GetService<CmsIconContainer>();

                    ret.Icons = iconContainer.IconList();


                    return ret;
                }
            });
          
        }

        public void ForceUpdate()
        {
            _cacheFormData.ForceUpdate();
        }

        public NodeFormDataCache()
        {
            // No MethodCall is set here because GetFormDataCache supplies the factory itself.
            // Dependencies names the modification-date fields of the tables the factory reads:
            // domains, DNS entries, cultures, views and authorizations.
            _cacheFormData = new CacheMethodOutput<NodeFormData>()
            {
                Dependencies = new List<iEntityField>()
                    {
                        DomainFields.DateModified,
                        DomainDnsFields.DateModified, 
                        CultureFields.ModifiedOn,
                        NodeViewFields.DateModified,
                        AuthorizationFields.DateModified
                    }
            };
        }
    }
}
