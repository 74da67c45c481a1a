/*
 * Extends DomainSmtpModel with the domain's settings, each mapped to a DomainFieldIndex column by
 * its attribute, plus the site owner and the DNS names. SiteOwner is parsed from SiteOwnerJson on
 * every read, and the JSON itself is hidden from both JSON serializers. DnsNames, like Smtp in the
 * base class, marks the entry named by a foreign key as the default when the list is read.
 */
using System;
using System.Collections.Generic;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// A domain as the domain editor loads and saves it: its settings, host names, SMTP profiles
    /// and site owner. Some names differ from the columns: ThemeColor, BackgroundColor and
    /// DomainProtocols.
    /// </summary>
    public class DomainModel : DomainSmtpModel
    {
        /// <summary>
        /// Backing list for DnsNames; the getter may set Default on its items, so the stored
        /// objects change when the property is read.
        /// </summary>
        private List<SimpleDomainDnsModel> _dnsNames;

        [DomainField(DomainFieldIndex.Redirect)]
        public string Redirect { get; set; }

        [DomainField(DomainFieldIndex.SiteTitle)]
        public string SiteTitle { get; set; }

        [DomainField(DomainFieldIndex.Author)]
        public string Author { get; set; }

        [DomainField(DomainFieldIndex.FkAuthorization)]
        public uint? FkAuthorization { get; set; }

        [DomainField(DomainFieldIndex.FkCulture)]
        public uint? FkCulture { get; set; }

        [DomainField(DomainFieldIndex.AcceptLanguage)]
        public bool? AcceptLanguage { get; set; }

        [DomainField(DomainFieldIndex.ForcePrimaryDns)]
        public bool? ForcePrimaryDns { get; set; }

        [DomainField(DomainFieldIndex.FkNodeDefault)]
        public uint? FkNodeDefault { get; set; }

        [DomainField(DomainFieldIndex.FkLayoutDefault)]
        public uint? FkLayoutDefault { get; set; }

        [DomainField(DomainFieldIndex.FkPortalLayout)]
        public uint? FkPortalLayout { get; set; }

        [DomainField(DomainFieldIndex.FkPortalAction)]
        public uint? FkPortalAction { get; set; }

        [DomainField(DomainFieldIndex.FkDefaultDns)]
        public uint? FkDefaultDns { get; set; }

        /// <summary>
        /// Here and on the two colour fields below, the property name differs from the field index;
        /// the attribute, not the name, ties property to column.
        /// </summary>
        [DomainField(DomainFieldIndex.Protocols)]
        public DomainProtocols? DomainProtocols { get; set; }

        [DomainField(DomainFieldIndex.ColorTheme)]
        public string ThemeColor { get; set; }

        [DomainField(DomainFieldIndex.ColorBackground)]
        public string BackgroundColor { get; set; }

        [DomainField(DomainFieldIndex.AllowIndexing)]
        public bool? AllowIndexing { get; set; }

        [DomainField(DomainFieldIndex.EnableSitemap)]
        public bool? EnableSitemap { get; set; }

        [DomainField(DomainFieldIndex.BlockIncompatible)]
        public bool? BlockIncompatible { get; set; }

        [DomainField(DomainFieldIndex.CSPEnabled)]
        public bool? CSPEnabled { get; set; }

        [DomainField(DomainFieldIndex.DatePrivacyStatement)]
        public DateTime? DatePrivacyStatement { get; set; }

        [DomainField(DomainFieldIndex.LoginRedirect)]
        public string LoginRedirect { get; set; }

        [DomainField(DomainFieldIndex.LoginViewOverride)]
        public string LoginViewOverride { get; set; }

        [DomainField(DomainFieldIndex.ErrorView)]
        public string ErrorView { get; set; }

        [DomainField(DomainFieldIndex.IconSet)]
        public bool? IconSet { get; set; }

        [DomainField(DomainFieldIndex.CookiePersistentTimeout)]
        public int? CookiePersistentTimeout { get; set; }

        /// <summary>
        /// The stored site owner JSON; read only, the site owner tab saves it.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        [DomainField(DomainFieldIndex.SiteOwnerJson)]
        public string SiteOwnerJson { get; set; }

        /// <summary>
        /// A new model is parsed on each access, so edits to the returned object are not kept;
        /// null, blank or unreadable JSON gives null.
        /// </summary>
        public SiteOwnerModel SiteOwner => SiteOwnerModel.FromJson(SiteOwnerJson);

        /// <summary>
        /// Only the entry whose Id equals FkDefaultDns and whose Default is still null becomes
        /// true; an explicit false is kept, and with no FkDefaultDns nothing is marked. E.g.
        /// FkDefaultDns 4, with entries 3 and 4 both having Default null: entry 4 turns true and
        /// entry 3 stays null.
        /// </summary>
        [EntityProjector]
        public List<SimpleDomainDnsModel> DnsNames
        {
            get
            {
                if (_dnsNames != null && FkDefaultDns != null)
                {
                    foreach (var dns in _dnsNames)
                    {
                        if (dns.Default == null && dns.Id == FkDefaultDns) dns.Default = true;
                    }
                }

                return _dnsNames;
            }
            set => _dnsNames = value;
        }
    }
}
