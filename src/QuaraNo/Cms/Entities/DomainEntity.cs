/*
 * Maps one row of the domain table in three views. DomainEntity exposes each column as a typed
 * property, and DomainFields holds the column definitions with their names, types, lengths and
 * indexes. DomainFieldIndex with DomainFieldAttribute lets a model property point at a column by
 * enum value. Every DomainEntity getter and setter goes through EntityBase storage keyed by a
 * DomainFields field, so those static fields must be set before any entity value is read or
 * written. Relations joins domain.id to the fk_domain columns of the DNS, SMTP and account-domain
 * tables.
 */
using System;
using QuaraNo.Cms.Common;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// A site (or a redirect) served by the CMS; requests find it through its DNS names.
    /// </summary>
    public class DomainEntity : EntityBase, IDomainEntity
    {
        /// <summary>
        /// Passes DomainFields.Table to the base, which binds every instance to the domain table;
        /// Table is not declared in DomainFields itself, so it comes through
        /// EntityFieldsBase&lt;DomainFields&gt;.
        /// </summary>
        public DomainEntity() : base(DomainFields.Table) { }

        public uint Id { get => GetValue<uint>(DomainFields.Id.Field); set => this[DomainFields.Id.Field] = value; }
        /// <summary>
        /// PkId is its own nullable column pk_id and is separate from the Id primary key.
        /// </summary>
        public uint? PkId { get => GetValue<uint?>(DomainFields.PkId.Field); set => this[DomainFields.PkId.Field] = value; }
        /// <summary>
        /// Backed by the name column, which is limited to 255 characters and carries the ix_name
        /// index.
        /// </summary>
        public string Name { get => GetValue<string>(DomainFields.Name.Field); set => this[DomainFields.Name.Field] = value; }
        public string Description { get => GetValue<string>(DomainFields.Description.Field); set => this[DomainFields.Description.Field] = value; }
        /// <summary>
        /// Role and Protocols use nullable enum types that match the typeof(DomainRole?) and
        /// typeof(DomainProtocols?) declared for their columns; null means the column has no value.
        /// </summary>
        public DomainRole? Role { get => GetValue<DomainRole?>(DomainFields.Role.Field); set => this[DomainFields.Role.Field] = value; }
        /// <summary>
        /// Redirect shares the 1000-character limit of description and the view path columns.
        /// </summary>
        public string Redirect { get => GetValue<string>(DomainFields.Redirect.Field); set => this[DomainFields.Redirect.Field] = value; }
        public string SiteTitle { get => GetValue<string>(DomainFields.SiteTitle.Field); set => this[DomainFields.SiteTitle.Field] = value; }
        public string Author { get => GetValue<string>(DomainFields.Author.Field); set => this[DomainFields.Author.Field] = value; }
        /// <summary>
        /// The Fk properties hold ids of rows in other tables as nullable uint, so null leaves that
        /// reference unset rather than pointing at id 0.
        /// </summary>
        public uint? FkAuthorization { get => GetValue<uint?>(DomainFields.FkAuthorization.Field); set => this[DomainFields.FkAuthorization.Field] = value; }
        public uint? FkCulture { get => GetValue<uint?>(DomainFields.FkCulture.Field); set => this[DomainFields.FkCulture.Field] = value; }
        public uint? FkNodeDefault { get => GetValue<uint?>(DomainFields.FkNodeDefault.Field); set => this[DomainFields.FkNodeDefault.Field] = value; }
        public uint? FkLayoutDefault { get => GetValue<uint?>(DomainFields.FkLayoutDefault.Field); set => this[DomainFields.FkLayoutDefault.Field] = value; }
        public uint? FkPortalLayout { get => GetValue<uint?>(DomainFields.FkPortalLayout.Field); set => this[DomainFields.FkPortalLayout.Field] = value; }
        public uint? FkPortalAction { get => GetValue<uint?>(DomainFields.FkPortalAction.Field); set => this[DomainFields.FkPortalAction.Field] = value; }
        public uint? FkDefaultDns { get => GetValue<uint?>(DomainFields.FkDefaultDns.Field); set => this[DomainFields.FkDefaultDns.Field] = value; }
        public uint? FkDefaultSmtp { get => GetValue<uint?>(DomainFields.FkDefaultSmtp.Field); set => this[DomainFields.FkDefaultSmtp.Field] = value; }
        public bool ForcePrimaryDns { get => GetValue<bool>(DomainFields.ForcePrimaryDns.Field); set => this[DomainFields.ForcePrimaryDns.Field] = value; }
        /// <summary>
        /// These flags are bool?, so null (not set) stays distinct from an explicit false.
        /// </summary>
        public bool? AcceptLanguage { get => GetValue<bool?>(DomainFields.AcceptLanguage.Field); set => this[DomainFields.AcceptLanguage.Field] = value; }
        public bool? AllowIndexing { get => GetValue<bool?>(DomainFields.AllowIndexing.Field); set => this[DomainFields.AllowIndexing.Field] = value; }
        public bool? EnableSitemap { get => GetValue<bool?>(DomainFields.EnableSitemap.Field); set => this[DomainFields.EnableSitemap.Field] = value; }
        public bool? CSPEnabled { get => GetValue<bool?>(DomainFields.CSPEnabled.Field); set => this[DomainFields.CSPEnabled.Field] = value; }
        public bool? BlockIncompatible { get => GetValue<bool?>(DomainFields.BlockIncompatible.Field); set => this[DomainFields.BlockIncompatible.Field] = value; }
        public bool? IconSet { get => GetValue<bool?>(DomainFields.IconSet.Field); set => this[DomainFields.IconSet.Field] = value; }
        public DomainProtocols? Protocols { get => GetValue<DomainProtocols?>(DomainFields.Protocols.Field); set => this[DomainFields.Protocols.Field] = value; }
        public string ColorTheme { get => GetValue<string>(DomainFields.ColorTheme.Field); set => this[DomainFields.ColorTheme.Field] = value; }
        public string ColorBackground { get => GetValue<string>(DomainFields.ColorBackground.Field); set => this[DomainFields.ColorBackground.Field] = value; }
        public string LoginRedirect { get => GetValue<string>(DomainFields.LoginRedirect.Field); set => this[DomainFields.LoginRedirect.Field] = value; }
        public string LoginViewOverride { get => GetValue<string>(DomainFields.LoginViewOverride.Field); set => this[DomainFields.LoginViewOverride.Field] = value; }
        /// <summary>
        /// The property name differs from its column: ErrorView reads and writes
        /// DomainFields.ErrorPageView (error_page_view). DomainFieldIndex keeps ErrorView as an
        /// alias with the same value.
        /// </summary>
        public string ErrorView { get => GetValue<string>(DomainFields.ErrorPageView.Field); set => this[DomainFields.ErrorPageView.Field] = value; }
        /// <summary>
        /// Stored as text of up to 65000 characters; nothing in this class parses or checks the
        /// JSON.
        /// </summary>
        public string SiteOwnerJson { get => GetValue<string>(DomainFields.SiteOwnerJson.Field); set => this[DomainFields.SiteOwnerJson.Field] = value; }
        public int? CookiePersistentTimeout { get => GetValue<int?>(DomainFields.CookiePersistentTimeout.Field); set => this[DomainFields.CookiePersistentTimeout.Field] = value; }
        public DateTime? DatePrivacyStatement { get => GetValue<DateTime?>(DomainFields.DatePrivacyStatement.Field); set => this[DomainFields.DatePrivacyStatement.Field] = value; }
        public DateTime? DateCreated { get => GetValue<DateTime?>(DomainFields.DateCreated.Field); set => this[DomainFields.DateCreated.Field] = value; }
        /// <summary>
        /// DateModified's column carries EntityFieldLastModifiedIndex in DomainFields; this class
        /// only stores the value and never sets it on a change.
        /// </summary>
        public DateTime? DateModified { get => GetValue<DateTime?>(DomainFields.DateModified.Field); set => this[DomainFields.DateModified.Field] = value; }
    }

    /// <summary>
    /// The columns of table domain.
    /// </summary>
    [EntityTable(TableName = "domain")]
    public class DomainFields : EntityFieldsBase<DomainFields>
    {
        /// <summary>
        /// A static constructor runs once before any member of DomainFields is first used. The
        /// properties below have private setters and nothing else here assigns them, so every read
        /// of a field depends on this InitFields call having run.
        /// </summary>
        static DomainFields()
        {
            InitFields();
        }

        [EntityFieldDescription(Name = "id", PrimaryKey = true, FieldType = typeof(uint), Null = false, AutoGenerated = true)]
        public static EntityField Id { get; private set; }

        [EntityFieldDescription(Name = "pk_id", FieldType = typeof(uint?))]
        public static EntityField PkId { get; private set; }

        /// <summary>
        /// Declares the index ix_name on the name column, next to its 255-character limit.
        /// </summary>
        [EntityFieldIndex(Name = "ix_name")]
        [EntityFieldDescription(Name = "name", FieldType = typeof(string), Length = 255)]
        public static EntityField Name { get; private set; }

        /// <summary>
        /// Text limits in this table: description, redirect, login_redirect, login_view_override
        /// and error_page_view allow 1000 characters. name, site_title and author allow 255, and
        /// the two color columns allow 32.
        /// </summary>
        [EntityFieldDescription(Name = "description", FieldType = typeof(string), Length = 1000)]
        public static EntityField Description { get; private set; }

        [EntityFieldDescription(Name = "role", FieldType = typeof(DomainRole?))]
        public static EntityField Role { get; private set; }

        [EntityFieldDescription(Name = "redirect", FieldType = typeof(string), Length = 1000)]
        public static EntityField Redirect { get; private set; }

        [EntityFieldDescription(Name = "site_title", FieldType = typeof(string), Length = 255)]
        public static EntityField SiteTitle { get; private set; }

        [EntityFieldDescription(Name = "author", FieldType = typeof(string), Length = 255)]
        public static EntityField Author { get; private set; }

        [EntityFieldDescription(Name = "fk_authorization", FieldType = typeof(uint?))]
        public static EntityField FkAuthorization { get; private set; }

        [EntityFieldDescription(Name = "fk_culture", FieldType = typeof(uint?))]
        public static EntityField FkCulture { get; private set; }

        [EntityFieldDescription(Name = "fk_node_default", FieldType = typeof(uint?))]
        public static EntityField FkNodeDefault { get; private set; }

        [EntityFieldDescription(Name = "fk_layout_default", FieldType = typeof(uint?))]
        public static EntityField FkLayoutDefault { get; private set; }

        [EntityFieldDescription(Name = "fk_portal_layout", FieldType = typeof(uint?))]
        public static EntityField FkPortalLayout { get; private set; }

        [EntityFieldDescription(Name = "fk_portal_action", FieldType = typeof(uint?))]
        public static EntityField FkPortalAction { get; private set; }

        [EntityFieldDescription(Name = "fk_default_dns", FieldType = typeof(uint?))]
        public static EntityField FkDefaultDns { get; private set; }

        [EntityFieldDescription(Name = "fk_default_smtp", FieldType = typeof(uint?))]
        public static EntityField FkDefaultSmtp { get; private set; }

        [EntityFieldDescription(Name = "force_primary_dns", FieldType = typeof(bool?))]
        public static EntityField ForcePrimaryDns { get; private set; }

        [EntityFieldDescription(Name = "accept_language", FieldType = typeof(bool?))]
        public static EntityField AcceptLanguage { get; private set; }

        [EntityFieldDescription(Name = "allow_indexing", FieldType = typeof(bool?))]
        public static EntityField AllowIndexing { get; private set; }

        [EntityFieldDescription(Name = "enable_sitemap", FieldType = typeof(bool?))]
        public static EntityField EnableSitemap { get; private set; }

        [EntityFieldDescription(Name = "csp_enabled", FieldType = typeof(bool?))]
        public static EntityField CSPEnabled { get; private set; }

        [EntityFieldDescription(Name = "block_incompatible", FieldType = typeof(bool?))]
        public static EntityField BlockIncompatible { get; private set; }

        [EntityFieldDescription(Name = "icon_set", FieldType = typeof(bool?))]
        public static EntityField IconSet { get; private set; }

        [EntityFieldDescription(Name = "protocols", FieldType = typeof(DomainProtocols?))]
        public static EntityField Protocols { get; private set; }

        /// <summary>
        /// Colors are capped at 32 characters, enough for short color strings but not free text.
        /// </summary>
        [EntityFieldDescription(Name = "color_theme", FieldType = typeof(string), Length = 32)]
        public static EntityField ColorTheme { get; private set; }

        [EntityFieldDescription(Name = "color_background", FieldType = typeof(string), Length = 32)]
        public static EntityField ColorBackground { get; private set; }

        [EntityFieldDescription(Name = "login_redirect", FieldType = typeof(string), Length = 1000)]
        public static EntityField LoginRedirect { get; private set; }

        [EntityFieldDescription(Name = "login_view_override", FieldType = typeof(string), Length = 1000)]
        public static EntityField LoginViewOverride { get; private set; }

        [EntityFieldDescription(Name = "error_page_view", FieldType = typeof(string), Length = 1000)]
        public static EntityField ErrorPageView { get; private set; }

        /// <summary>
        /// site_owner_json has the largest limit in the table, 65000 characters.
        /// </summary>
        [EntityFieldDescription(Name = "site_owner_json", FieldType = typeof(string), Length = 65000)]
        public static EntityField SiteOwnerJson { get; private set; }

        [EntityFieldDescription(Name = "cookie_persistent_timeout", FieldType = typeof(int?))]
        public static EntityField CookiePersistentTimeout { get; private set; }

        [EntityFieldDescription(Name = "date_privacy_statement", FieldType = typeof(DateTime?))]
        public static EntityField DatePrivacyStatement { get; private set; }

        [EntityFieldDescription(Name = "date_created", FieldType = typeof(DateTime?))]
        public static EntityField DateCreated { get; private set; }

        /// <summary>
        /// date_modified is the one column with EntityFieldLastModifiedIndex besides its
        /// description.
        /// </summary>
        [EntityFieldLastModifiedIndex]
        [EntityFieldDescription(Name = "date_modified", FieldType = typeof(DateTime?))]
        public static EntityField DateModified { get; private set; }

        /// <summary>
        /// Each read of these properties builds a new EntityRelation from DomainFields.Id to the
        /// other table's FkDomain column, so callers should not compare instances by reference.
        /// </summary>
        public static class Relations
        {
            public static EntityRelation DomainDns => new EntityRelation(DomainFields.Id, DomainDnsFields.FkDomain);
            public static EntityRelation Smtp => new EntityRelation(DomainFields.Id, DomainSmtpFields.FkDomain);
            public static EntityRelation AccountDomain => new EntityRelation(DomainFields.Id, AccountDomainFields.FkDomain);
        }
    }

    /// <summary>
    /// One member per DomainFields column, in the same order, numbered from 0. DomainFieldAttribute
    /// maps them by name in its switch, not by number.
    /// </summary>
    public enum DomainFieldIndex
    {
        Id,
        PkId,
        Name,
        Description,
        Role,
        Redirect,
        SiteTitle,
        Author,
        FkAuthorization,
        FkCulture,
        FkNodeDefault,
        FkLayoutDefault,
        FkPortalLayout,
        FkPortalAction,
        FkDefaultDns,
        FkDefaultSmtp,
        ForcePrimaryDns,
        AcceptLanguage,
        AllowIndexing,
        EnableSitemap,
        CSPEnabled,
        BlockIncompatible,
        IconSet,
        Protocols,
        ColorTheme,
        ColorBackground,
        LoginRedirect,
        LoginViewOverride,
        ErrorPageView,
        SiteOwnerJson,
        CookiePersistentTimeout,
        DatePrivacyStatement,
        DateCreated,
        DateModified,
        /// <summary>
        /// An alias with the same value as ErrorPageView, so attributes written with ErrorView
        /// reach the error_page_view column through the ErrorPageView arm of the switch.
        /// </summary>
        ErrorView = ErrorPageView,
    }

    /// <summary>
    /// Maps a model property to a column of domain.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class DomainFieldAttribute : EntityFieldReferenceAttribute
    {
        /// <summary>
        /// Settable as well as given through the constructor; AllowMultiple lets one property carry
        /// several of these attributes, each with its own column.
        /// </summary>
        public DomainFieldIndex FieldIndex { get; set; }

        public DomainFieldAttribute(DomainFieldIndex field)
        {
            FieldIndex = field;
        }

        /// <summary>
        /// Resolves the enum value to the static DomainFields column each time Field is read. A
        /// value outside the declared members, such as (DomainFieldIndex)99, falls through to null.
        /// </summary>
        public override iEntityField Field => FieldIndex switch
        {
            DomainFieldIndex.Id => DomainFields.Id,
            DomainFieldIndex.PkId => DomainFields.PkId,
            DomainFieldIndex.Name => DomainFields.Name,
            DomainFieldIndex.Description => DomainFields.Description,
            DomainFieldIndex.Role => DomainFields.Role,
            DomainFieldIndex.Redirect => DomainFields.Redirect,
            DomainFieldIndex.SiteTitle => DomainFields.SiteTitle,
            DomainFieldIndex.Author => DomainFields.Author,
            DomainFieldIndex.FkAuthorization => DomainFields.FkAuthorization,
            DomainFieldIndex.FkCulture => DomainFields.FkCulture,
            DomainFieldIndex.FkNodeDefault => DomainFields.FkNodeDefault,
            DomainFieldIndex.FkLayoutDefault => DomainFields.FkLayoutDefault,
            DomainFieldIndex.FkPortalLayout => DomainFields.FkPortalLayout,
            DomainFieldIndex.FkPortalAction => DomainFields.FkPortalAction,
            DomainFieldIndex.FkDefaultDns => DomainFields.FkDefaultDns,
            DomainFieldIndex.FkDefaultSmtp => DomainFields.FkDefaultSmtp,
            DomainFieldIndex.ForcePrimaryDns => DomainFields.ForcePrimaryDns,
            DomainFieldIndex.AcceptLanguage => DomainFields.AcceptLanguage,
            DomainFieldIndex.AllowIndexing => DomainFields.AllowIndexing,
            DomainFieldIndex.EnableSitemap => DomainFields.EnableSitemap,
            DomainFieldIndex.CSPEnabled => DomainFields.CSPEnabled,
            DomainFieldIndex.BlockIncompatible => DomainFields.BlockIncompatible,
            DomainFieldIndex.IconSet => DomainFields.IconSet,
            DomainFieldIndex.Protocols => DomainFields.Protocols,
            DomainFieldIndex.ColorTheme => DomainFields.ColorTheme,
            DomainFieldIndex.ColorBackground => DomainFields.ColorBackground,
            DomainFieldIndex.LoginRedirect => DomainFields.LoginRedirect,
            DomainFieldIndex.LoginViewOverride => DomainFields.LoginViewOverride,
            DomainFieldIndex.ErrorPageView => DomainFields.ErrorPageView,
            DomainFieldIndex.SiteOwnerJson => DomainFields.SiteOwnerJson,
            DomainFieldIndex.CookiePersistentTimeout => DomainFields.CookiePersistentTimeout,
            DomainFieldIndex.DatePrivacyStatement => DomainFields.DatePrivacyStatement,
            DomainFieldIndex.DateCreated => DomainFields.DateCreated,
            DomainFieldIndex.DateModified => DomainFields.DateModified,
            _ => null,
        };
    }
}
