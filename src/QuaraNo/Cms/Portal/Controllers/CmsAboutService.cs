/*
 * Builds a diagnostic snapshot of the running portal as one anonymous object. It holds application
 * and instance identity, culture and time zone, build profile, session, upload and file-path
 * settings, the cache-control types, the domains with their DNS entries, and the ICmsService types
 * from the service collection with their own about data. About resolves its helpers from the given
 * provider, then opens an EntityHelper and runs a left-join domain query through an
 * EntityProjector into AboutDomainModel rows. AboutDomainModel and its nested DomainDnsModel only
 * describe the shape of those rows, with attributes tying properties to table fields.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Culture;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Instance;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Common.Reflection;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Controllers;

public class CmsAboutService
{
    /// <summary>
    /// Every value is read at call time, so the result reflects the current settings and database
    /// state. IServiceCollection is itself resolved from the provider, so the Services section
    /// depends on it being registered as a service.
    /// </summary>
    public object About(IServiceProvider serviceProvider)
    {
        IServiceCollection serviceCollection = serviceProvider.GetService<IServiceCollection>();
        CmsApplicationInfo cmsApplicationInfo = serviceProvider.GetService<CmsApplicationInfo>();
        CmsSettingsHelper cmsSettingsHelper = serviceProvider.GetService<CmsSettingsHelper>();
        ICmsInstance cmsInstance = serviceProvider.GetService<ICmsInstance>();
        MimetypeDetectionHelper mimetypeDetectionHelper = serviceProvider.GetService<MimetypeDetectionHelper>();
        // The list is declared nullable; the ?. used further down then leaves ICacheControl null
        // instead of an empty list.
        List<Type>? cacheControlTypes = serviceProvider.GetService<ICacheControlService>().GetCacheControlTypes();
        CultureHelper cultureHelper = serviceProvider.GetService<CultureHelper>();

        // The whole result is built inside this using block, so Merge and the Services ToList run
        // while entityHelper is still open. It is disposed only after the return value exists.
        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            // IsDefault on a DNS entry has no field attribute, so its value is computed from the
            // joined row. It is true only when the row has a DNS id equal to the domain's
            // FkDefaultDns. For example, DNS id 7 with FkDefaultDns 7 gives true, and DNS id 8
            // gives false. A domain without DNS rows has a null id and gives false.
            EntityProjector<AboutDomainModel> projector = EntityProjector<AboutDomainModel>.CreateFromModel().Add(m => m.Dns[0].IsDefault, (AboutDomainModel m, Dictionary<iMetaDataField, object?> v) =>
            {
                uint? dnsId = v.ByField<uint?>(DomainDnsFields.Id);
                return dnsId.HasValue && dnsId == v.ByField<uint?>(DomainFields.FkDefaultDns);
            });

            // The left join keeps domains that have no DNS records; their DNS columns come back
            // null, which the IsDefault computation treats as false.
            Query query = new Query().SetTable(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns, JoinType.LeftJoin);

            // MaximumIncomingSize falls back to 1073741824 when MaxRequestSize is null.
            // ImageMagick holds the FileCommand's WindowsCygwinBinPathStorage on Windows and null
            // on any other OS, and Available is the FileCommand's own flag placed beside it. The
            // date strings come from plain ToString(), so their format follows the current
            // culture.
            return new
            {
                Application = new
                {
                    ApplicationName = cmsApplicationInfo.AppID,
                    CultureName = cultureHelper.Current,
                    TimeZoneHelper = cultureHelper.TimeZoneName,
                    DateTimeNow = DateTime.Now.ToString(),
                    DateTimeLocal = DateTime.Now.ToLocalTime().ToString(),
                    CmsInstance = cmsInstance.Current.ToString(),
                    cmsInstance.Hostname,
                    cmsInstance.Id,
                    cmsInstance.Startup,
                    OS = QuaraNo.Common.IO.OS.Current,
                    ApplicationInfo = cmsApplicationInfo,
                    ApplicationProfile = new
                    {
                        cmsApplicationInfo.Branch,
                        cmsApplicationInfo.Commit,
                        cmsApplicationInfo.Version,
                        cmsApplicationInfo.RuntimeHash,
                        ApplicationProfile = cmsApplicationInfo.ApplicationProfile,
                        VersionHash = typeof(PortalStartupBase).Assembly.GetName()?.Version
                    },
                    CmsWebsite = new
                    {
                        SessionSettings = new { cmsSettingsHelper.SessionCookieID, cmsSettingsHelper.SessionCookiePrefix, cmsSettingsHelper.SessionTimeout, cmsSettingsHelper.SessionExpireRestoreTimeout, cmsSettingsHelper.SessionAutoRestore },
                        MaximumIncomingSize = cmsSettingsHelper.MaxRequestSize ?? 1073741824L,
                        cmsSettingsHelper.TemporaryUploadThumbnailSize,
                        Ecmascript6eventseal = cmsApplicationInfo.AllowThreads,
                        ImageMagick = (QuaraNo.Common.IO.OS.Current == QuaraNo.Common.IO.OS.RunningOS.Windows ? mimetypeDetectionHelper.FileCommand.WindowsCygwinBinPathStorage : null), mimetypeDetectionHelper.FileCommand.Available,
                        FileSettings = new
                        {
                            cmsApplicationInfo.ApplicationRootPath,
                            cmsApplicationInfo.WebRootPath,
                            cmsApplicationInfo.PublicCachePath,
                            cmsApplicationInfo.PrivateStoragePath,
                            cmsApplicationInfo.TemporaryUploadFilePath,
                            cmsApplicationInfo.AvatarPrivatePath
                        }
                    }
                },
                cacheControlClasses = new
                {
                    ICacheControl = cacheControlTypes?.Select(s => s.FullName).ToList()
                },
                Domains = projector.Merge(entityHelper, query),
                Services = serviceCollection.FindInheritsFromInterface<ICmsService>().Select(t =>
                {
                    // Each found type is resolved again from the provider; when that yields null,
                    // TypeImplement and data are null too.
                    var service = serviceProvider.GetService(t);
                    // TypeImplement names the concrete class behind the requested type. data is
                    // filled only for services that also implement ICmsServiceAbout; the others
                    // report just their types.
                    return new { type = t.FullName, TypeImplement = service?.GetType()?.FullName, data = (service as ICmsServiceAbout)?.CmsAbout(serviceProvider) };
                }).ToList()
            };
        }
    }

    /// <summary>
    /// Every scalar property is nullable and carries a DomainField attribute naming the field it is
    /// filled from, so a missing value stays null.
    /// </summary>
    public class AboutDomainModel
    {
        /// <summary>
        /// Id is the only domain property marked EntityProjector(true); the nested DNS model marks
        /// its Id the same way.
        /// </summary>
        [EntityProjector(true)]
        [DomainField(DomainFieldIndex.Id)]
        public uint? Id { get; set; }
        [DomainField(DomainFieldIndex.Name)]
        public string? Name { get; set; }
        [DomainField(DomainFieldIndex.Description)]
        public string? Description { get; set; }
        [DomainField(DomainFieldIndex.DateCreated)]
        public DateTime? DateCreated { get; set; }
        [DomainField(DomainFieldIndex.DateModified)]
        public DateTime? DateModified { get; set; }
        [DomainField(DomainFieldIndex.FkAuthorization)]
        public uint? FkAuthorization { get; set; }
        [DomainField(DomainFieldIndex.ForcePrimaryDns)]
        public bool? ForcePrimaryDns { get; set; }
        [DomainField(DomainFieldIndex.FkCulture)]
        public uint? FkCulture { get; set; }
        [DomainField(DomainFieldIndex.FkDefaultDns)]
        public uint? FkDefaultDns { get; set; }
        [DomainField(DomainFieldIndex.Author)]
        public string? Author { get; set; }
        [DomainField(DomainFieldIndex.FkNodeDefault)]
        public uint? FkNodeDefault { get; set; }
        [DomainField(DomainFieldIndex.FkLayoutDefault)]
        public uint? FkLayoutDefault { get; set; }
        [DomainField(DomainFieldIndex.Role)]
        public DomainRole? Role { get; set; }
        [DomainField(DomainFieldIndex.Redirect)]
        public string? Redirect { get; set; }
        [DomainField(DomainFieldIndex.Protocols)]
        public DomainProtocols? Protocols { get; set; }
        [DomainField(DomainFieldIndex.ColorBackground)]
        public string? ColorBackground { get; set; }
        [DomainField(DomainFieldIndex.ColorTheme)]
        public string? ColorTheme { get; set; }
        [DomainField(DomainFieldIndex.SiteTitle)]
        public string? SiteTitle { get; set; }
        [DomainField(DomainFieldIndex.AllowIndexing)]
        public bool? AllowIndexing { get; set; }
        [DomainField(DomainFieldIndex.EnableSitemap)]
        public bool? EnableSitemap { get; set; }
        [DomainField(DomainFieldIndex.SiteOwnerJson)]
        public string? SiteOwnerJson { get; set; }
        [DomainField(DomainFieldIndex.FkDefaultSmtp)]
        public uint? FkDefaultSmtp { get; set; }
        [DomainField(DomainFieldIndex.DatePrivacyStatement)]
        public DateTime? DatePrivacyStatement { get; set; }
        [DomainField(DomainFieldIndex.CookiePersistentTimeout)]
        public uint? CookiePersistentTimeout { get; set; }
        [DomainField(DomainFieldIndex.LoginRedirect)]
        public string? LoginRedirect { get; set; }
        [DomainField(DomainFieldIndex.LoginViewOverride)]
        public string? LoginViewOverride { get; set; }
        [DomainField(DomainFieldIndex.ErrorView)]
        public string? ErrorView { get; set; }
        [DomainField(DomainFieldIndex.CSPEnabled)]
        public bool? CSPEnabled { get; set; }
        [DomainField(DomainFieldIndex.BlockIncompatible)]
        public bool? BlockIncompatible { get; set; }

        /// <summary>
        /// Starts as null (default!); nothing in this class assigns it. The Dns[0].IsDefault
        /// selector in About points into this list.
        /// </summary>
        [EntityProjector]
        public List<DomainDnsModel> Dns { get; set; } = default!;

        /// <summary>
        /// Holds one DNS record of a domain, read from the joined DNS columns of the same query.
        /// </summary>
        public class DomainDnsModel
        {
            [EntityProjector(true)]
            [DomainDnsField(DomainDnsFieldIndex.Id)]
            public uint? Id { get; set; }

            /// <summary>
            /// Has no DomainDnsField attribute; its value comes only from the computation
            /// registered in About.
            /// </summary>
            public bool? IsDefault { get; set; }

            [DomainDnsField(DomainDnsFieldIndex.Dns)]
            public string? Dns { get; set; }
            [DomainDnsField(DomainDnsFieldIndex.ForceDefaultDns)]
            public bool? ForceDefaultDns { get; set; }
            [DomainDnsField(DomainDnsFieldIndex.DateCreated)]
            public DateTime? DateCreated { get; set; }
            [DomainDnsField(DomainDnsFieldIndex.DateModified)]
            public DateTime? DateModified { get; set; }
        }
    }
}
