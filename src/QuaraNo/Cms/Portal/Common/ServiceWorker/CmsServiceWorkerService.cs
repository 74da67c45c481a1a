/*
 * Stores each domain's service worker settings as JSON rows and serves pre-rendered service worker
 * output from a cache. Save writes a domain's settings and, when the row changed, clears the
 * cache. The next ServiceWorkerDomainCache call then rebuilds it through ServiceWorkerDomain,
 * which loads every domain with its DNS names and service worker row in one query. Each configured
 * domain is rendered in its own DI scope and request context by RenderServiceWorkerForDomain,
 * producing the init snippet and the worker script. The cache value is a dictionary keyed by
 * domain id, and lookups for unconfigured domains return null.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Cms.Requests;
using QuaraNo.Common.Caching;
using QuaraNo.Common.IO;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.ServiceWorker
{
    /// <summary>
    /// Serviceworker domain assignment
    /// </summary>
    public class CmsServiceWorkerService : ICmsServiceWorkerService, ICacheControl
    {

        /// <summary>
        /// Used only while the cache is rebuilt, to open one scope per domain so each render gets
        /// its own request context.
        /// </summary>
        public readonly IServiceScopeFactory ServiceScopeFactory;

        public readonly CmsApplicationInfo ApplicationInfo;
        public readonly ICmsServiceWorkerSettings CmsServiceWorkerSettings;

        public readonly ILogger Logger;

        /// <summary>
        /// view path to the service worker frontend initialisation view
        /// </summary>
        public const string InitScriptPath = "~/Portal/Views/ServiceWorker/Init.cshtml";

        /// <summary>
        /// Utual path to the service worker worker (serverside automatic render and cached)
        /// </summary>
        public const string ServiceWorkerViewPath = "~/Portal/Views/ServiceWorker/Sw.js.cshtml";


        /// <summary>
        /// The cache is created here because _cache is a get-only property. Entries time out after
        /// 3600 seconds (one hour), and the modified-date fields of domains and of service worker
        /// rows are listed as its dependencies.
        /// </summary>
        public CmsServiceWorkerService(IServiceScopeFactory serviceScopeFactory,
            CmsApplicationInfo applicationInfo, 
            ICmsServiceWorkerSettings cmsServiceWorkerSettings, ILogger<CmsServiceWorkerService> logger)
        {
            _cache = new CacheMethodOutput<Dictionary<uint, DomainServiceWorkerCacheModel>>()
            {
                TimeoutSeconds = 3600,
                Dependencies = new List<iEntityField>()
                {
                    DomainFields.DateModified,
                    CmsDomainServiceWorkerFields.DateModified,
                }
            };
            ServiceScopeFactory = serviceScopeFactory;
            ApplicationInfo = applicationInfo;
            CmsServiceWorkerSettings = cmsServiceWorkerSettings;
            Logger = logger;
        }


        /// <summary>
        /// Returns service worker settings for current context domain
        /// </summary>
        /// <param name="requestContext"></param>
        /// <returns></returns>
        public virtual DomainServiceWorkerModel DomainServiceWorkerSettingsModel(CmsRequestContext requestContext, uint fkDomain)
        {
            using (EntityHelper entityHelper = EntityHelper.Create())
            {
                return DomainServiceWorkerSettingsModel(entityHelper, requestContext, fkDomain);
            }
        }

        /// <summary>
        /// Reads the stored JSON straight from the database, not the cache, so it reflects a Save
        /// at once. Returns null when the domain has no row or the row's JSON is empty.
        /// </summary>
        public virtual DomainServiceWorkerModel DomainServiceWorkerSettingsModel(EntityHelper entityHelper, CmsRequestContext requestContext, uint fkDomain)
        {
            CmsDomainServiceWorkerEntity swEntity = entityHelper.FetchEntity<CmsDomainServiceWorkerEntity>(CmsDomainServiceWorkerFields.FkDomain == fkDomain);
            if (!swEntity.Exists() || string.IsNullOrEmpty(swEntity.ServiceWorker)) return null;
            return JsonConvert.DeserializeObject<DomainServiceWorkerModel>(swEntity.ServiceWorker);
        }

        /// <summary>
        /// Upsert for one domain; model must be non-null. Init is copied to the ScriptInit column,
        /// with null becoming the enum's default value, while the whole model is stored as JSON.
        /// </summary>
        public virtual DomainServiceWorkerModel Save(CmsRequestContext requestContext, uint fkDomain, DomainServiceWorkerModel model)
        {
            using (EntityHelper entityHelper = EntityHelper.Create())
            {
                var swEntity = entityHelper.FetchEntity<CmsDomainServiceWorkerEntity>(CmsDomainServiceWorkerFields.FkDomain == fkDomain);
                if (swEntity == null)
                {
                    swEntity = new CmsDomainServiceWorkerEntity()
                    {
                        FkDomain = fkDomain
                    };
                }
                swEntity.SetValue(CmsDomainServiceWorkerFields.ScriptInit, model.Init.GetValueOrDefault());
                swEntity.SetValue(CmsDomainServiceWorkerFields.ServiceWorker, JsonConvert.SerializeObject(model));
                // Only an actual change stamps DateModified, saves and clears the cache, so saving
                // identical settings leaves the rendered cache in place.
                if (swEntity.IsDirty)
                {
                    swEntity.DateModified = DateTime.Now;
                    swEntity.Save(entityHelper);
                    ForceUpdate();
                }

                // Reuses the same EntityHelper and returns the settings as they are now stored.
                return DomainServiceWorkerSettingsModel(entityHelper, requestContext, fkDomain);
            }
        }

        /// <summary>
        /// Drops the cached dictionary so the next ServiceWorkerDomainCache call rebuilds every
        /// domain's output.
        /// </summary>
        public virtual void ForceUpdate()
        {
            _cache.ForceUpdate();
        }


        /// <summary>
        /// Cache of the rendered serviceworkers per domain
        /// </summary>
        /// <returns></returns>
        protected virtual CacheMethodOutput<Dictionary<uint, DomainServiceWorkerCacheModel>> _cache { get; }

        /// <summary>
        /// Returns a serviceworker cache model
        /// </summary>
        /// <param name="requestContext"></param>
        /// <returns></returns>
        public virtual DomainServiceWorkerCacheModel ServiceWorkerDomainCache(CmsRequestContext requestContext)
        {
            // The factory runs only when the cache is empty or expired, and it renders all domains
            // at once, not just the requesting one.
            var serviceWorkerCollection = _cache.GetObject(() =>
            {
                Logger?.LogInformation("Creating new serviceworker cache");
                return ServiceWorkerDomain(ServiceScopeFactory);
            });
            // Domains without a service worker row have no key, so GetValueOrDefault yields null
            // for them.
            return serviceWorkerCollection.GetValueOrDefault(requestContext.Domain.Id);
        }

        /// <summary>
        /// Cachename based on the commit or the runtime hash
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public virtual string CacheName(IDomainEntity domain)
        {
            string commit;
            // Outside Debug, a commit string longer than 8 characters is cut to its first 8, e.g.
            // "abcdef123456" becomes "abcdef12", and that name is shared by every domain. A null
            // commit, or one of 8 characters or fewer, falls through.
            if (ApplicationInfo.ApplicationProfile != CmsApplicationProfile.Debug && (commit = ApplicationInfo.Commit)?.Length > 8) return commit.Substring(0, 8);
            // Per-domain fallback: domain 5 gives "dom5:" followed by RuntimeHash, and a null
            // domain gives "dom0:".
            return $"dom{(domain?.Id ?? 0)}:{ApplicationInfo.RuntimeHash}";
        }

        /// <summary>
        /// Projection shape filled by ServiceWorkerDomainLocked from the domain table joined with
        /// its DNS rows and its service worker row. It also serves as the IDomainEntity passed to
        /// CacheName and to the local request context.
        /// </summary>
        public class DomainModel : IDomainEntity
        {
            [EntityProjector(true)]
            [DomainField(DomainFieldIndex.Id)]
            public uint Id { get; set; }

            [DomainField(DomainFieldIndex.PkId)]
            public uint? PkId { get; set; }

            [DomainField(DomainFieldIndex.Description)]
            public string Description { get; set; }

            [DomainField(DomainFieldIndex.SiteTitle)]
            public string SiteTitle { get; set; }

            [DomainField(DomainFieldIndex.FkAuthorization)]
            public uint? FkAuthorization { get; set; }

            [DomainField(DomainFieldIndex.ForcePrimaryDns)]
            public bool ForcePrimaryDns { get; set; }

            [DomainField(DomainFieldIndex.FkCulture)]
            public uint? FkCulture { get; set; }

            [DomainField(DomainFieldIndex.FkDefaultDns)]
            public uint? FkDefaultDns { get; set; }

            [DomainField(DomainFieldIndex.FkDefaultSmtp)]
            public uint? FkDefaultSmtp { get; set; }

            [DomainField(DomainFieldIndex.FkNodeDefault)]
            public uint? FkNodeDefault { get; set; }

            [DomainField(DomainFieldIndex.FkPortalLayout)]
            public uint? FkPortalLayout { get; set; }

            [DomainField(DomainFieldIndex.FkPortalAction)]
            public uint? FkPortalAction { get; set; }

            [DomainField(DomainFieldIndex.FkLayoutDefault)]
            public uint? FkLayoutDefault { get; set; }

            [DomainField(DomainFieldIndex.Name)]
            public string Name { get; set; }

            [DomainField(DomainFieldIndex.Role)]
            public DomainRole? Role { get; set; }

            [DomainField(DomainFieldIndex.Redirect)]
            public string Redirect { get; set; }

            [DomainField(DomainFieldIndex.Protocols)]
            public DomainProtocols? Protocols { get; set; }

            [DomainField(DomainFieldIndex.ColorTheme)]
            public string ColorTheme { get; set; }

            [DomainField(DomainFieldIndex.AllowIndexing)]
            public bool? AllowIndexing { get; set; }

            [DomainField(DomainFieldIndex.BlockIncompatible)]
            public bool? BlockIncompatible { get; set; }

            [DomainField(DomainFieldIndex.EnableSitemap)]
            public bool? EnableSitemap { get; set; }

            [DomainField(DomainFieldIndex.SiteOwnerJson)]
            public string SiteOwnerJson { get; set; }

            [DomainField(DomainFieldIndex.DatePrivacyStatement)]
            public DateTime? DatePrivacyStatement { get; set; }

            [DomainField(DomainFieldIndex.CookiePersistentTimeout)]
            public int? CookiePersistentTimeout { get; set; }

            [DomainField(DomainFieldIndex.LoginRedirect)]
            public string LoginRedirect { get; set; }

            [DomainField(DomainFieldIndex.LoginViewOverride)]
            public string LoginViewOverride { get; set; }

            [DomainField(DomainFieldIndex.ErrorView)]
            public string ErrorView { get; set; }

            [DomainField(DomainFieldIndex.CSPEnabled)]
            public bool? CSPEnabled { get; set; }

            [DomainField(DomainFieldIndex.AcceptLanguage)]
            public bool? AcceptLanguage { get; set; }

            [DomainField(DomainFieldIndex.IconSet)]
            public bool? IconSet { get; set; }


            /// <summary>
            /// Holds the joined DNS rows; ServiceWorkerDomainLocked picks one of them to build each
            /// domain's request context.
            /// </summary>
            [EntityProjector()]
            public List<DomainDnsModel> Dns { get; set; }
            
            public ServiceWorkerModel ServiceWorker { get; set; }


            public class DomainDnsModel : IDomainDnsEntity
            {
                [EntityProjector(true)]
                [DomainDnsField(DomainDnsFieldIndex.Id)]
                public uint Id { get; set; }

                [DomainDnsField(DomainDnsFieldIndex.FkDomain)]
                public uint FkDomain { get; set; }

                [DomainDnsField(DomainDnsFieldIndex.Dns)]
                public string Dns { get; set; }

                [DomainDnsField(DomainDnsFieldIndex.ForceDefaultDns)]
                public bool? ForceDefaultDns { get; set; }


                [DomainDnsField(DomainDnsFieldIndex.DateCreated)]
                public DateTime? DateCreated { get; set; }


                [DomainDnsField(DomainDnsFieldIndex.DateModified)]
                public DateTime? DateModified { get; set; }
            }

            /// <summary>
            /// Id is nullable because the left join yields no service worker row for unconfigured
            /// domains, and ServiceWorkerDomainLocked skips any domain whose Id here is null.
            /// </summary>
            public class ServiceWorkerModel : ICmsDomainServiceWorkerEntity
            {
                [EntityProjector(true)]
                [CmsDomainServiceWorkerField(CmsDomainServiceWorkerFieldIndex.Id)]
                public uint? Id { get; set; }

                [CmsDomainServiceWorkerField(CmsDomainServiceWorkerFieldIndex.ServiceWorker)]
                public string ServiceWorker { get; set; }

                [CmsDomainServiceWorkerField(CmsDomainServiceWorkerFieldIndex.ScriptInit)]
                public ServiceWorkerInit? ScriptInit { get; set; }
            }
        }
        /// <summary>
        /// Cache factory called from ServiceWorkerDomainCache; it only delegates, leaving an
        /// override point.
        /// </summary>
        protected virtual Dictionary<uint, DomainServiceWorkerCacheModel> ServiceWorkerDomain(IServiceScopeFactory serviceScopeFactory)
        {
            return ServiceWorkerDomainLocked(serviceScopeFactory);
        }

        /// <summary>
        /// Builds the full per-domain dictionary that becomes the cache value.
        /// </summary>
        protected virtual Dictionary<uint, DomainServiceWorkerCacheModel> ServiceWorkerDomainLocked(IServiceScopeFactory serviceScopeFactory)
        {
            Logger?.LogInformation("ServiceWorkerDomainLocked");
            using (EntityHelper entityHelper = EntityHelper.Create())
            {
                // Filled from the first rendered domain's request context, then reused for all
                // later domains, so every entry shares one worker URL.
                string serviceWorkerVirtualPath = null;

                EntityProjector<DomainModel> domainProjection = EntityProjector<DomainModel>
                        .CreateFromModel();

                // One query: domains, their DNS rows, and a left join to service worker rows, so
                // domains without such a row still come back.
                Query query = new Query()
                    .SetTable(DomainFields.Table)
                    .AddJoin(DomainFields.Relations.DomainDns)
                    .AddJoin(CmsDomainServiceWorkerFields.Table, JoinType.Left, DomainFields.Id == CmsDomainServiceWorkerFields.FkDomain)
                    .AddGroupingAndFields(domainProjection);


                List<DomainModel> models = domainProjection.Merge(entityHelper, query);

                // Select is lazy: this lambda, with its scopes and renders, runs inside
                // ToDictionary below, while entityHelper is still open.
                var collections = models.Select(domain =>
                {
                    DomainModel.ServiceWorkerModel entity;
                    // Unconfigured domains return null and are filtered out, so they get no
                    // dictionary key.
                    if ((entity = domain.ServiceWorker)?.Id == null)
                    {
                        Logger?.LogWarning($"No serviceworker for domain {domain.Id} found");
                        return null;
                    }
                    // Next, the DNS row whose Id equals FkDefaultDns sorts first (key 1 against
                    // 2); OrderBy is stable, so ties keep list order. E.g. DNS ids 7 and 9 with
                    // FkDefaultDns 9 pick 9, and with FkDefaultDns null they pick 7.
                    Logger?.LogInformation($"Attempt to render for service worker form domain={domain.Id}");
                    //first entity which is the default domain 
                    IDomainDnsEntity dnsEntity = domain.Dns
                        .OrderBy(d => (domain.FkDefaultDns != null && d.Id == domain.FkDefaultDns) ? 1 : 2)
                        .FirstOrDefault();

                    //Support "legacy" mode by creating a dummy dns entity
                    if (dnsEntity == null)
                    {
                        // Domains with no DNS rows still render, using a localhost entity that is
                        // never saved.
                        dnsEntity = new DomainDnsEntity()
                        {
                            FkDomain = domain.Id,
                            Dns = "localhost",
                            ForceDefaultDns = false
                        };
                    }

                    // The scope and request context are disposed right after this domain renders,
                    // so none outlive the cache build.
                    using (IServiceScope serviceScope = serviceScopeFactory.CreateScope())
                    using (CmsRequestContext requestContext = serviceScope.CreateLocalRequestContext(domain, dnsEntity))
                    {
                        if (serviceWorkerVirtualPath == null)
                        {
                            serviceWorkerVirtualPath = requestContext.UrlHelper().Action<CmsServiceWorkerController>(c => c.ServiceWorker());
                        }
                        return RenderServiceWorkerForDomain(requestContext, domain, domain.ServiceWorker, serviceWorkerVirtualPath);
                    }
                }).Where(e => e != null);
                // Keyed by the domain id set in RenderServiceWorkerForDomain; a domain id
                // appearing twice would make ToDictionary throw.
                var result = collections.ToDictionary((k) =>
                {
                    return k.FkDomain.Value;
                }, v => v);

                Logger?.LogInformation("Done rendering serviceWorkerCollection");
                return result;
            }

        }

        /// <summary>
        /// Renders one domain's entry in order: cache name, worker template, then settings parsed
        /// from the row's JSON. When the JSON is empty it falls back to Init Ignore with caching
        /// off, and then renders the two views.
        /// </summary>
        protected virtual DomainServiceWorkerCacheModel RenderServiceWorkerForDomain(CmsRequestContext requestContext, IDomainEntity domain,
            ICmsDomainServiceWorkerEntity swEntity, string serviceWorkerVirtualPath)
        {
           
            Logger?.LogInformation($"Render serviceworker for domain {domain.Id}");                
            string cacheName =  CacheName(domain);
            var viewRender = requestContext.GetService<IViewRenderService>();
            // With no configured template, a path under the web root is used:
            // Asset/script/app-sw.js in Debug, app-sw.min.js otherwise.
            DomainServiceWorkerCacheModel model = new DomainServiceWorkerCacheModel()
            {
                FkDomain = domain.Id,
                CacheName = cacheName,
                ServiceWorkerTemplate = CmsServiceWorkerSettings.ServiceWorkerTemplate ?? 
                    PathHelpers.Normalize(ApplicationInfo.WebRootPath, "Asset", "script",
                        ApplicationInfo.ApplicationProfile == CmsApplicationProfile.Debug ? "app-sw.js" : "app-sw.min.js"),
                Settings = !string.IsNullOrEmpty(swEntity?.ServiceWorker) ? JsonConvert.DeserializeObject<DomainServiceWorkerModel>(swEntity?.ServiceWorker) : null,
            };
            if (model.Settings == null) model.Settings = new DomainServiceWorkerModel()
            {
                Init = ServiceWorkerInit.Ignore,
                AllowCache = false,
                PathsToCache = null
            };

            // Set before rendering because both views receive this model.
            model.ServiceWorkerVirtualPath = serviceWorkerVirtualPath;

            Logger?.LogInformation($"Render init view");
            // Configured view paths win over the class constants. The init view renders first, so
            // ServiceWorkerView is still null at that point, while the worker view can already
            // read InitView.
            model.InitView = viewRender.RenderToString(CmsServiceWorkerSettings.InitScriptPath ?? InitScriptPath, model);

            Logger?.LogInformation($"Render serviceworker view");
            model.ServiceWorkerView = viewRender.RenderToString(CmsServiceWorkerSettings.ServiceWorkerViewPath ?? ServiceWorkerViewPath, model);

            return model;
        }
    }
}
