/*
 * Builds an RSS 2.0 feed per domain, writes it as an XML file under the public cache's rss folder
 * and returns its FileInfo. GetOrCreate reads a per-domain dictionary held in a cache that resets
 * when node, node list or domain rows change. On a miss, a missing or stale file, or a forced
 * request, it resets that cache and rebuilds. The file name carries the latest modification time
 * of the tracked tables, so a change produces a new file instead of reusing the old one. Generate
 * writes the channel header, then items from syndicated list nodes, then items appended by
 * delegates registered for the domain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Controllers.Attributes;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Common.ListArticles;
using QuaraNo.Cms.Portal.Common.Nodes;
using QuaraNo.Common;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Encryption;
using QuaraNo.Common.IO;
using QuaraNo.Orm.Entities;
using static QuaraNo.Cms.Portal.Common.Rss.RssUpdateDelegateModel;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Cms.Common;
using System.Runtime.Serialization;
using QuaraNo.Common.Extensions;
namespace QuaraNo.Cms.Portal.Common.Rss {
    public class CmsRssFeedService : ICmsRssFeedService, ICacheControl {
        public readonly CmsSettingsHelper Settings;

        /// <summary>
        /// The cache's MethodCall yields an empty dictionary, so after each reset every domain's
        /// file is resolved again on its next request. The rss folder is created here because
        /// GenerateFileName only checks that it exists and throws otherwise.
        /// </summary>
        public CmsRssFeedService(CmsSettingsHelper settings, CmsApplicationInfo applicationInfo) {
            Settings = settings;
            UpdateDelegates = new HashSet<RssUpdateDelegateModel>();
            _cacheRssFiles = new CacheMethodOutput<ConcurrentDictionary<uint, FileInfo>>() {
                Dependencies = new List<iEntityField>() { NodeFields.DateModified, NodeListFields.DateModified, DomainFields.DateModified },
                MethodCall = () => new ConcurrentDictionary<uint, FileInfo>()
            };
            Directory.CreateDirectory(Path.Combine(applicationInfo.PublicCachePath, "rss"));
        }

        protected CacheMethodOutput<ConcurrentDictionary<uint, FileInfo>> _cacheRssFiles;
        public virtual bool UseTrackedUrl {
            get {
                // Falls back to tracked links when no settings object was injected.
                return Settings?.RssUseTrackedUrl??true;
            }
        }
        protected virtual HashSet<RssUpdateDelegateModel> UpdateDelegates { get; set; }
        /// <summary>
        /// A HashSet holds the models, so registering the same instance twice keeps one entry; the
        /// model has no equality override, so distinct instances with equal contents are both kept.
        /// </summary>
        public virtual void Register(RssUpdateDelegateModel model) {
            UpdateDelegates.Add(model);
        }
        /// <summary>
        /// Collects the cache dependency fields plus the fields of delegates bound to this domain
        /// or to no domain. Returns null when none of their tables has a last-modified value, since
        /// Max over an empty nullable sequence yields null. Otherwise the name is the newest
        /// timestamp to the second, a dash and the domain id. For domain 7 the name ends in -7.xml,
        /// and any later change in a tracked table gives a different file.
        /// </summary>
        public virtual FileInfo GenerateFileName(EntityHelper entityHelper, CmsRequestContext requestContext) {
            IDomainEntity domain = requestContext.Domain;
            HashSet<iEntityField> lastModifiedFields = new HashSet<iEntityField>();
            foreach (iEntityField field in _cacheRssFiles.Dependencies) {
                lastModifiedFields.Add(field);
            }
            foreach (RssUpdateDelegateModel updateDelegate in UpdateDelegates) {
                if (updateDelegate.Domain.HasValue && updateDelegate.Domain != domain.Id)
                    continue;
                foreach (iEntityField field in updateDelegate.Fields)
                    lastModifiedFields.Add(field);
            }

            var lastModified = lastModifiedFields.Select(f => entityHelper.ValidateLastModified(f.Field.Parent)).Where(d => d.HasValue).Max();

            if (!lastModified.HasValue)
                return null;

            var path = PathHelpers.Normalize(requestContext.GetService<CmsApplicationInfo>().PublicCachePath, "rss");
            if (!PathHelpers.DirectoryExists(path))
                throw new Exception("Can't create path");

            return PathHelpers.FileInfo(path, string.Format("{0:yyyyMMddHHmmss}-{1}.xml", lastModified, domain.Id));
        }
        /// <summary>
        /// Reuses the tracking row for this path and source, so one article path maps to one id and
        /// random value; only a newly created row is saved. The id, source and random number are
        /// encrypted into the t parameter of the canonical SeoController.Track URL.
        /// </summary>
        public virtual string GetTrackedUrl(CmsRequestContext requestContext, IUrlHelper urlHelper, ArticleModel article, string virtualPath) {
            using (EntityHelper entityHelper = EntityHelper.Create()) {
                var trackUrl = entityHelper.FetchEntity<CmsTrackUrlsEntity>(CmsTrackUrlsFields.Source == TrackExternalUrlSource.ArticleRandomUrl &
                    CmsTrackUrlsFields.Url == virtualPath);
                

                if (!trackUrl.Exists()) {
                    trackUrl = new CmsTrackUrlsEntity() {
                        Url = virtualPath,
                        Source = TrackExternalUrlSource.ArticleRandomUrl,
                        Random = requestContext.GetService<RandomHelper>().Int32(),
                        DateCreated = DateTime.Now
                    };
                }
                
                if (trackUrl.IsDirty)
                {
                    entityHelper.Save(trackUrl);

                }

                string key = requestContext.EncryptedKey().EncryptObject(new TrackExternalUrlShortModel() {
                    I = trackUrl.Id,
                    T = (int)TrackExternalUrlSource.ArticleRandomUrl,
                    R = trackUrl.Random
                });


                
                return requestContext.UrlHelper().Canonical<SeoController>(
                    c => c.Track(null), requestContext, new { t = key });
            }
        }
        /// <summary>
        /// Resets the cached dictionary for every domain. Files on disk are kept and are returned
        /// again on the next non-forced lookup while their name still matches.
        /// </summary>
        public virtual void ForceUpdate() {
            _cacheRssFiles.ForceUpdate();
        }
        protected virtual CacheMethodOutput<ConcurrentDictionary<uint, FileInfo>> cacheRssFiles {
            get {
                return _cacheRssFiles;
            }
        }
      

        /// <summary>
        /// Writes the feed only when a name could be derived and the file is absent or forceUpdate
        /// is set; an existing file with the current name is returned untouched. Returns null when
        /// GenerateFileName does or when writing fails.
        /// </summary>
        protected virtual FileInfo CreateRSSFile(CmsRequestContext requestContext, bool forceUpdate) {
            using (EntityHelper entityHelper = EntityHelper.Create()) {
                FileInfo file = GenerateFileName(entityHelper, requestContext);


                if (file != null && (forceUpdate || !file.Exists)) {
                    file = CreateRssFile(file, entityHelper, requestContext);
                }
                return file;
            }
        }
        /// <summary>
        /// The factory runs only when the domain has no entry yet, so forceUpdate has effect only
        /// right after a cache reset. A null result is stored too and returned until the next
        /// reset.
        /// </summary>
        protected virtual FileInfo GetFromCache(CmsRequestContext requestContext, bool forceUpdate) {

            return cacheRssFiles.GetObject().GetOrAdd(requestContext.Domain.Id, (domainId) => {
                return CreateRSSFile(requestContext, forceUpdate);
            });
        }
        public virtual FileInfo GetOrCreate(CmsRequestContext requestContext) {
            return this.GetOrCreate(requestContext, false);
        }
        /// <summary>
        /// The first lookup never forces. A rebuild resets the whole cache, so other domains also
        /// re-resolve their files on their next request.
        /// </summary>
        public virtual FileInfo GetOrCreate(CmsRequestContext requestContext, bool forceUpdate) {
            var info = GetFromCache(requestContext, false);
            // Rebuilds when the file is missing or more than one day old, measured by its last
            // write, which a rebuild renews.
            if (info == null || !info.Exists || info.LastWriteTime<DateTime.Now.AddDays(-1) || forceUpdate ==true ) {
                cacheRssFiles.ForceUpdate();
                info = GetFromCache(requestContext, true);
            }

            return info;
        }


        /// <summary>
        /// The directory check, the generation and the write share one try block. Any exception,
        /// including a failing view render inside Generate, is logged under Rss and turns into a
        /// null return. Refresh reloads the FileInfo so Exists and LastWriteTime describe the
        /// freshly written file, which the age test in GetOrCreate reads.
        /// </summary>
        protected virtual FileInfo CreateRssFile(FileInfo rssFile, EntityHelper entityHelper, CmsRequestContext requestContext) {
            try {
                if (!PathHelpers.DirectoryExists(rssFile.DirectoryName))
                    throw new DirectoryNotFoundException(rssFile.DirectoryName);

                IDomainEntity domain = requestContext.Domain;
                CmsApplicationInfo applicationInfo = requestContext.ApplicationInfo();
                IUrlHelper urlHelper = requestContext.UrlHelper();

                var siteOwner = requestContext.SiteOwner();
                // thumbnail stays null without a site owner, which makes Generate omit the image
                // block.
                var thumbnail = siteOwner?.SiteImage(applicationInfo.WebRootPath);
                File.WriteAllText(rssFile.FullName, Generate(requestContext, entityHelper, domain, siteOwner, urlHelper, thumbnail));

                rssFile.Refresh();
            } catch (Exception ex) {
                
                requestContext.GetService<Logging.ApplicationLogging>().Log("Rss", ex);
                rssFile = null;
            }


            return rssFile;
        }
      
        /// <summary>
        /// Returns the whole document as a string: the XML declaration, then an rss element with
        /// version 2.0 wrapping the channel.
        /// </summary>
        public virtual string Generate(CmsRequestContext requestContext, EntityHelper entityHelper, IDomainEntity domain, SiteOwnerModel siteOwner, IUrlHelper Url, FileInfo thumbnail) {

            StringBuilder headerStringBuilder = new StringBuilder();
            headerStringBuilder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?>" + "\n");

            var channel = new StringBuilder();
            channel.Append(SimpleXmlTagGenerator.Create("title", domain.Name));
            channel.Append(SimpleXmlTagGenerator.Create("description", domain.Description));
            channel.Append(SimpleXmlTagGenerator.Create("link", Url.Canonical(requestContext, "~")));
            // Format r gives an RFC 1123 date; the value is converted to UTC first because r does
            // not convert it.
            channel.Append(SimpleXmlTagGenerator.Create("lastBuildDate", DateTime.Now.ToUniversalTime().ToString("r")));

            // GetType gives the runtime type, so a subclass reports its own name.
            channel.Append(SimpleXmlTagGenerator.Create("generator", this.GetType().Name));
            if (thumbnail != null && thumbnail.Exists) {
                channel.Append("<image>");
                channel.Append(SimpleXmlTagGenerator.Create("link", Url.Canonical(requestContext, "/")));
                // Falls back to the company name when the owner has no description.
                channel.Append(SimpleXmlTagGenerator.Create("title", siteOwner.Description ?? siteOwner.CompanyName));
                channel.Append(SimpleXmlTagGenerator.Create("url", Url.Canonical(requestContext, thumbnail)));
                channel.Append("</image>");
            }





            var listNodes = requestContext.GetService<IListNodeService>().ListNodes(requestContext);

            foreach (var node in listNodes) {
                // Only list nodes flagged for syndication contribute items; a null flag counts as
                // not set.
                if (node.RssAllowSyndicate == true) {
                    RenderNode(requestContext, domain, entityHelper, node, Url, channel);
                }
            }

            // Only delegates bound to exactly this domain append items. Unbound delegates still
            // affect the file name in GenerateFileName but add nothing here.
            if(UpdateDelegates != null) {
                foreach(var updDelegate in UpdateDelegates) {
                    if(updDelegate.Domain.HasValue && updDelegate.Domain == domain.Id && updDelegate.AppendItems!=null) {
                        updDelegate.AppendItems(channel, requestContext);
                    }
                }
            }

            Dictionary<string,string> rootTagAttribs = new Dictionary<string, string>() {

                { "version", "2.0"}
            };
            headerStringBuilder.Append(SimpleXmlTagGenerator.Create("rss",
                rootTagAttribs,
                SimpleXmlTagGenerator.Create("channel",channel.ToString(), true, true)
                , true, true
            ));


            return headerStringBuilder.ToString();
        }
        /// <summary>
        /// Skips nodes not valid for the domain. With RssMaxDays set to 30, the cutoff lies 30 days
        /// before now; without it there is no cutoff.
        /// </summary>
        public virtual void RenderNode(CmsRequestContext requestContext, IDomainEntity domain, EntityHelper entityHelper, ListNodeModel listNode, IUrlHelper urlHelper, StringBuilder channel) {

            var node = requestContext.SiteStructure().NodeById(listNode.Id.Value);

            if (!node.IsValidForDomain(domain))
                return;

            DateTime? maxExpireDate = null;
            if (listNode.RssMaxDays.HasValue) {
                maxExpireDate = DateTime.Now.AddDays(-1 * listNode.RssMaxDays.Value);
            }


            var viewRenderService = requestContext.GetService<IViewRenderService>();

            // Fetches page 1 of at most RssMaxRecords articles, selected by article date up to
            // now. break ends the loop at the first article older than the cutoff, so any later
            // ones are dropped whatever their dates; articles without a date are never cut off.
            foreach (var article in ViewNodeModel.FindArticles(entityHelper, node, ListArticleSelection.DateArticle, 1, listNode.RssMaxRecords, null, DateTime.Now)) {
                if (maxExpireDate.HasValue && article.DateArticle.HasValue && article.DateArticle.Value < maxExpireDate.Value)
                    break;
                ParseAndRenderRssItem(requestContext, urlHelper, viewRenderService, channel, article);
            }
        }
        /// <summary>
        /// DateArticle must be set, since Value throws otherwise. link follows UseTrackedUrl, while
        /// guid is always the canonical URL, so an item keeps the same identity whichever link is
        /// used.
        /// </summary>
        public virtual void ParseAndRenderRssItem(CmsRequestContext requestContext, IUrlHelper urlHelper, IViewRenderService viewRenderService, StringBuilder channel,  ArticleModel article) {

            var articlePath = GetArticlePath(requestContext, urlHelper, article);
            var articleUrl = GetArticleUrl(requestContext, urlHelper, article);
            var item = new rssChannelItem() {
                title = article.Title,
                pubDate = article.DateArticle.Value.ToUniversalTime(),
                link = UseTrackedUrl? GetTrackedUrl(requestContext, urlHelper, article, articlePath) : articleUrl,
                guid = articleUrl,
                description = RenderArticle(requestContext, viewRenderService, article)

            };

            RenderRssItem(requestContext, channel, item, article);

            
        }

        public virtual void RenderRssItem(CmsRequestContext requestContext, StringBuilder channel, rssChannelItem item, ArticleModel article) {
            // The item's property names become its child tag names.
            channel.Append(SimpleXmlTagGenerator.Create("item",PropertiesToXmlTags(item),closingTag:true)).AppendLine();
        }

        /// <summary>
        /// The rendered view becomes the item description.
        /// </summary>
        public virtual string RenderArticle(CmsRequestContext requestContext,IViewRenderService viewRenderService,ArticleModel article) {
            return viewRenderService.RenderToString("~/Portal/Views/CmsTemplates/RssView.cshtml", article);
        }
        /// <summary>
        /// This app-relative path is the key under which GetTrackedUrl stores tracking rows.
        /// </summary>
        public virtual string GetArticlePath(CmsRequestContext requestContext, IUrlHelper urlHelper, ArticleModel article) {
            return urlHelper.Content(article);
        }
        public virtual string GetArticleUrl(CmsRequestContext requestContext, IUrlHelper urlHelper, ArticleModel article) {

            return urlHelper.Canonical(requestContext,article);
        }
        /// <summary>
        /// Each public property becomes one tag named after it. Properties marked IgnoreDataMember
        /// and null or empty values are skipped. A property marked RssCData has its value wrapped
        /// in a CDATA section with a newline on each side.
        /// </summary>
        public virtual string PropertiesToXmlTags(object model) {

            StringBuilder builder = new StringBuilder();
            foreach (PropertyInfo info in model.GetType().GetProperties()) {
                var cdata = info.GetCustomAttribute<RssCDataAttribute>() != null;
                var value = GetValueFromProperty(info, model);

                if(info.GetCustomAttribute<IgnoreDataMemberAttribute>()==null && !string.IsNullOrEmpty(value)) {
                    if (cdata) {
                        builder.Append(SimpleXmlTagGenerator.Create(info.Name, "<![CDATA[\n" + value + "\n]]>",closingTag:true));
                    } else {
                        builder.Append(SimpleXmlTagGenerator.Create(info.Name, value));
                    }
                }
                
            }
            return builder.ToString();
        }

        /// <summary>
        /// Dates are written in format r, and a null date becomes null, so PropertiesToXmlTags
        /// skips it. Every other value goes through ConvertValue.To&lt;string&gt;. No UTC
        /// conversion happens here, so callers pass UTC values, as ParseAndRenderRssItem does for
        /// pubDate.
        /// </summary>
        public virtual string GetValueFromProperty(PropertyInfo property, object model) {
            var value = property.GetValue(model);
            if(property.PropertyType.NormalizeFieldType()==typeof(DateTime)) {
                var dt = ConvertValue.To<DateTime?>(value);
                if (!dt.HasValue)
                    return null;
                return dt.Value.ToString("r");
            }
            
            return ConvertValue.To<string>(value);
        }

    }
}
