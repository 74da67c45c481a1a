/*
 * Manages domain records for the portal: it lists and reads domains through projections, saves
 * their settings, DNS names, SMTP profiles, site owner data and cookie timeout, and deletes a
 * domain with its dependent rows. Most operations have a public overload that opens its own
 * EntityHelper and an overload that takes one, so several steps can share a connection and
 * transaction. Saves of settings, SMTP and site owner run inside DomainEntityLock keyed by domain
 * id, and each recorded change is reported through DomainEntityMutationHandler as Created, Updated
 * or Deleted. Error views per status code are stored and read separately, without a lock or
 * mutation record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Domain;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Logging;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Cms.Validation;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Mail;
using QuaraNo.Common.Threading;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Domain;

/// <summary>
/// Domain related matters
/// </summary>
public class DomainHelper
{
    /// <summary>
    /// Logging
    /// </summary>
    public readonly ApplicationLogging ApplicationLogging;

    /// <summary>
    /// Records Created, Updated and Deleted mutations for domain ids after a write; SetMutation and
    /// Delete use this injected instance.
    /// </summary>
    public readonly DefaultMutationHandler<DomainEntity> DomainEntityMutationHandler;

    /// <summary>
    /// Serializes saves per domain id; LockedAction runs the save callback while the lock for that
    /// id is held.
    /// </summary>
    public readonly ILock<DomainEntity, uint> DomainEntityLock;

    /// <summary>
    /// Class constructor
    /// </summary>
    public DomainHelper(ApplicationLogging applicatonLogging, DefaultMutationHandler<DomainEntity> domainEntityMutationHandler, ILock<DomainEntity, uint> domainEntityLock)
    {
        ApplicationLogging = applicatonLogging;
        DomainEntityMutationHandler = domainEntityMutationHandler;
        DomainEntityLock = domainEntityLock;
    }

    /// <summary>
    /// All domains
    /// </summary>
    public virtual List<SimpleDomainModel> Overview(CmsRequestContext requestContext, DomainAutoloadModel pager)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return Overview(entityHelper, requestContext, pager);
    }

    /// <summary>
    /// All domains
    /// </summary>
    public virtual List<SimpleDomainModel> Overview(EntityHelper entityHelper, CmsRequestContext requestContext, DomainAutoloadModel pager)
    {
        // MutationDate is filled with the largest DateModified among the grouped mutation rows, so
        // each domain shows its latest tracked change.
        EntityProjector<SimpleDomainModel> projector = EntityProjector<SimpleDomainModel>
            .CreateFromModel()
            .Set(m => m.MutationDate, TrackMutationsFields.DateModified.Aggregation(FieldAggregation.Max));

        // The mutation limit and pager both come from the autoload model; rows are ordered by name
        // before paging, so pages stay stable between requests.
        Query qry = new Query(DomainFields.Table)
            .AddMutationLimit<DomainEntity>(requestContext, pager)
            .AddCondition(DomainFields.Id != null)
            .AddOrder(DomainFields.Name)
            .UsePager(pager)
            .AddGroupingAndFields(projector);

        // Merge runs the query and folds the grouped rows into one SimpleDomainModel per domain.
        return projector.Merge(entityHelper, qry);
    }

    /// <summary>
    /// Add admin manager overview details to new domain
    /// </summary>
    protected virtual void AddDefaultAdminAuthorization(EntityHelper entityHelper, CmsRequestContext requestContext, DomainEntity domainEntity)
    {
        // One timestamp is shared so the authorization, its role links and the account link all
        // carry the same created and modified dates.
        var dateNow = DateTime.Now;

        var authorization = new AuthorizationEntity
        {
            Description = "Admin",
            Label = "Admin",
            FkDomain = domainEntity.Id,
            AuthorizationType = AuthorizationType.IsDomainRole,
            DateCreated = dateNow,
            DateModified = dateNow
        };
        // Saved first because the role and account links below need the generated authorization Id
        // as their foreign key.
        authorization.Save(entityHelper);

        // The new authorization gets two role links: DOMAIN_ADMINISTRATOR here and LIMITED_ADJUST
        // below, both scoped to the same domain.
        var authRole = new DomainAuthorizationRolesEntity
        {
            FkAuthorization = authorization.Id,
            FkDomain = authorization.FkDomain,
            FkRole = (uint)AccountRole.DOMAIN_ADMINISTRATOR,
            DateCreated = dateNow,
            DateModified = dateNow
        };
        authRole.Save(entityHelper);

        authRole = new DomainAuthorizationRolesEntity
        {
            FkAuthorization = authorization.Id,
            FkDomain = authorization.FkDomain,
            FkRole = (uint)AccountRole.LIMITED_ADJUST,
            DateCreated = dateNow,
            DateModified = dateNow
        };
        authRole.Save(entityHelper);

        // Links the account making the request to the new Admin authorization; Account.Id.Value
        // throws if the request has no account id.
        var accountAuthorization = new AccountAuthorizationEntity
        {
            DateCreated = dateNow,
            DateModified = dateNow,
            FkAcccount = requestContext.Account.Id.Value,
            FkAuthentication = authorization.Id
        };
        accountAuthorization.Save(entityHelper);
    }

    /// <summary>
    /// Save cookie settings
    /// </summary>
    public DomainModel SaveCookieSettings(CmsRequestContext requestContext, DomainCookieSettingsModel model)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            // The whole update runs in one transaction, committed only after the mutation row is
            // written.
            entityHelper.Transaction();

            bool changed = false;
            DateTime dateNow = DateTime.Now;

            // Throws when the id matches no domain; unlike SaveLocked, this method never creates a
            // domain.
            DomainEntity domainEntity = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == model.Id) ?? throw new Exception("Domain not found");

            // Only the persistent timeout is copied; when the value is unchanged IsDirty stays
            // false and nothing is saved or recorded.
            domainEntity.CookiePersistentTimeout = model.PersistentTimeout;

            if (domainEntity.IsDirty)
            {
                domainEntity.DateModified = dateNow;
                domainEntity.Save(entityHelper);
                changed = true;
            }

            // This method resolves the mutation handler from the request services rather than
            // using the injected field.
            if (changed)
                requestContext.GetService<DefaultMutationHandler<DomainEntity>>().AddMutation(requestContext, entityHelper, domainEntity.Id, TypeOfMutation.Updated);

            entityHelper.Commit();

            // Reads the result back through the same EntityHelper, so it reflects the committed
            // values.
            return GetDetails(entityHelper, domainEntity.Id);
        }
    }

    /// <summary>
    /// Save domain
    /// </summary>
    public DomainModel Save(CmsRequestContext requestContext, DomainModel model)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return Save(entityHelper, requestContext, model);
    }

    /// <summary>
    /// Save domain
    /// </summary>
    public DomainModel SaveSmtp(CmsRequestContext requestContext, DomainSmtpModel model)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return SaveSmtp(entityHelper, requestContext, model);
    }

    /// <summary>
    /// Save domain
    /// </summary>
    public virtual DomainModel Save(EntityHelper entityHelper, CmsRequestContext requestContext, DomainModel model)
    {
        DomainModel result = null;

        // A new domain has no Id, so every new-domain save locks on key 0 and they run one at a
        // time; the result is captured from inside the callback.
        DomainEntityLock.LockedAction(model.Id ?? 0, (cancellation) =>
        {
            result = SaveLocked(entityHelper, requestContext, model);
        });

        return result;
    }

    /// <summary>
    /// Save domain
    /// </summary>
    protected virtual DomainModel SaveSmtp(EntityHelper entityHelper, CmsRequestContext requestContext, DomainSmtpModel model)
    {
        DomainModel result = null;

        // Same locking as Save: key 0 when the model has no Id, but SaveSmtpLocked then throws
        // because no domain matches.
        DomainEntityLock.LockedAction(model.Id ?? 0, (cancellation) =>
        {
            result = SaveSmtpLocked(entityHelper, requestContext, model);
        });

        return result;
    }

    /// <summary>
    /// Save domain
    /// </summary>
    protected virtual DomainModel SaveSmtpLocked(EntityHelper entityHelper, CmsRequestContext requestContext, DomainSmtpModel model)
    {
        // A transaction is opened only when the caller has none; tr is non-null only in that case,
        // so this method commits only what it opened and leaves an outer transaction to its
        // caller.
        var tr = !entityHelper.InTransaction ? entityHelper.Transaction() : null;

        bool changed = false;
        DateTime dateNow = DateTime.Now;

        DomainEntity domainEntity = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == model.Id) ?? throw new Exception("Invalid domain");

        // SyncDomainSmtp may also set FkDefaultSmtp on the domain, which is why the domain is
        // saved when anything changed.
        if (SyncDomainSmtp(requestContext, entityHelper, domainEntity, model.Smtp))
            changed = true;

        if (changed)
        {
            domainEntity.DateModified = dateNow;
            domainEntity.Save(entityHelper);
        }

        if (changed)
            SetMutation(entityHelper, requestContext, domainEntity, false);

        if (tr != null)
            entityHelper.Commit();

        return GetDetails(entityHelper, domainEntity.Id);
    }

    /// <summary>
    /// Save domain
    /// </summary>
    protected virtual DomainModel SaveLocked(EntityHelper entityHelper, CmsRequestContext requestContext, DomainModel model)
    {
        // Same transaction rule as in SaveSmtpLocked: commit only if this call opened the
        // transaction.
        var tr = !entityHelper.InTransaction ? entityHelper.Transaction() : null;

        bool changed = false;
        DateTime dateNow = DateTime.Now;

        // An unknown or null Id yields a new unsaved entity; wasNew below is taken from whether it
        // already exists in the store.
        DomainEntity? domainEntity = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == model.Id)
            ?? new DomainEntity { DateCreated = dateNow };

        bool wasNew = !domainEntity.Exists();

        domainEntity.Role = model.Role;
        domainEntity.Name = model.Name;
        domainEntity.Description = model.Description.NormalizeResponse(DomainFields.Description);

        // The role decides which fields apply: a Redirect domain keeps only its redirect target
        // and has the site fields listed below cleared, while any other role takes them from the
        // model and clears Redirect.
        switch (domainEntity.Role)
        {
            case DomainRole.Redirect:
                domainEntity.Redirect = model.Redirect;

                domainEntity.SiteTitle = null;
                domainEntity.Author = null;
                domainEntity.FkAuthorization = null;
                domainEntity.FkCulture = null;
                domainEntity.ForcePrimaryDns = false;
                domainEntity.FkNodeDefault = null;
                domainEntity.FkLayoutDefault = null;
                domainEntity.FkPortalLayout = null;
                domainEntity.FkPortalAction = null;
                domainEntity.Protocols = null;
                domainEntity.ColorTheme = null;
                domainEntity.ColorBackground = null;
                domainEntity.AllowIndexing = null;
                domainEntity.EnableSitemap = null;
                domainEntity.CSPEnabled = null;
                domainEntity.BlockIncompatible = null;
                break;

            default:
                domainEntity.Redirect = null;
                domainEntity.SiteTitle = model.SiteTitle.NormalizeResponse(DomainFields.SiteTitle);
                domainEntity.Author = model.Author.NormalizeResponse(DomainFields.Author);
                domainEntity.FkAuthorization = model.FkAuthorization;
                domainEntity.FkCulture = model.FkCulture;
                domainEntity.AcceptLanguage = model.AcceptLanguage;
                // A null ForcePrimaryDns in the model is stored as false.
                domainEntity.ForcePrimaryDns = model.ForcePrimaryDns ?? false;
                domainEntity.FkNodeDefault = model.FkNodeDefault;
                domainEntity.FkLayoutDefault = model.FkLayoutDefault;
                domainEntity.FkPortalLayout = model.FkPortalLayout;
                domainEntity.FkPortalAction = model.FkPortalAction;
                domainEntity.Protocols = model.DomainProtocols;
                domainEntity.ColorTheme = model.ThemeColor;
                domainEntity.ColorBackground = model.BackgroundColor;
                domainEntity.AllowIndexing = model.AllowIndexing;
                domainEntity.EnableSitemap = model.EnableSitemap;
                domainEntity.BlockIncompatible = model.BlockIncompatible;
                // CSPEnabled is stored as true or null, never false: true gives true, false or
                // null gives null.
                domainEntity.CSPEnabled = model.CSPEnabled == true ? true : null;
                domainEntity.DatePrivacyStatement = model.DatePrivacyStatement;
                domainEntity.LoginRedirect = model.LoginRedirect.NormalizeResponse(DomainFields.LoginRedirect);
                domainEntity.LoginViewOverride = model.LoginViewOverride.NormalizeResponse(DomainFields.LoginViewOverride);
                domainEntity.ErrorView = model.ErrorView.NormalizeResponse(DomainFields.ErrorPageView);
                break;
        }

        // This first save gives a new domain its Id, which AddDefaultAdminAuthorization and
        // SyncDomainDns use as a foreign key; moving it below them would link rows to a missing
        // id.
        if (domainEntity.IsDirty)
        {
            domainEntity.DateModified = dateNow;
            domainEntity.Save(entityHelper);
            changed = true;
        }

        // Only a newly created Master domain gets the default Admin authorization; updates and
        // other roles never get one.
        if (wasNew && domainEntity.Role == DomainRole.Master)
            AddDefaultAdminAuthorization(entityHelper, requestContext, domainEntity);

        // SyncDomainDns may set FkDefaultDns on the domain after the first save, so the domain is
        // checked for changes and saved a second time below.
        if (SyncDomainDns(entityHelper, domainEntity, model.DnsNames))
            changed = true;

        if (domainEntity.IsDirty)
        {
            domainEntity.DateModified = dateNow;
            domainEntity.Save(entityHelper);
            changed = true;
        }

        // wasNew picks the mutation type: Created for a new domain, Updated otherwise; nothing is
        // recorded when neither the domain nor its DNS rows changed.
        if (changed)
            SetMutation(entityHelper, requestContext, domainEntity, wasNew);

        if (tr != null)
            entityHelper.Commit();

        // Returns the saved state reread from the store, including the DNS and SMTP joins.
        return GetDetails(entityHelper, domainEntity.Id);
    }

    /// <summary>
    /// Maps isNew to TypeOfMutation.Created or Updated and records it for the domain id through the
    /// injected handler.
    /// </summary>
    protected void SetMutation(EntityHelper entityHelper, CmsRequestContext requestContext, DomainEntity domainEntity, bool isNew)
    {
        DomainEntityMutationHandler.AddMutation(requestContext, entityHelper, domainEntity.Id, isNew ? TypeOfMutation.Created : TypeOfMutation.Updated);
    }

    /// <summary>
    /// Save site owner details
    /// </summary>
    public DomainModel SaveSiteOwner(CmsRequestContext requestContext, SiteOwnerViewModel siteOwner)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return SaveSiteOwner(entityHelper, requestContext, siteOwner);
    }

    /// <summary>
    /// Save site owner details
    /// </summary>
    protected virtual DomainModel SaveSiteOwner(EntityHelper entityHelper, CmsRequestContext requestContext, SiteOwnerViewModel siteOwner)
    {
        DomainModel result = null;

        // FkDomain.Value throws when the model has no domain id, before the lock is taken.
        DomainEntityLock.LockedAction(siteOwner.FkDomain.Value, (cancellation) =>
        {
            var tr = !entityHelper.InTransaction ? entityHelper.Transaction() : null;

            DomainEntity domainEntity = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == siteOwner.FkDomain);
            // Only an existing domain with the Master role can hold site owner details; any other
            // case throws.
            if (domainEntity.Exists() == false || domainEntity.Role != DomainRole.Master)
                throw new Exception("Invalid domain");

            // FkDomain is cleared on the caller's model before serializing, so the stored JSON
            // carries no domain id and the caller sees FkDomain as null afterwards.
            siteOwner.FkDomain = null;

            // The site owner data is kept as one JSON string on the domain row rather than in its
            // own columns.
            domainEntity.SiteOwnerJson = Newtonsoft.Json.JsonConvert.SerializeObject(siteOwner);

            // The save, mutation record and commit happen only when the JSON text differs from
            // what was stored.
            if (domainEntity.IsDirty)
            {
                domainEntity.DateModified = DateTime.Now;
                domainEntity.Save(entityHelper);
                SetMutation(entityHelper, requestContext, domainEntity, false);

                if (tr != null)
                    entityHelper.Commit();
            }

            result = GetDetails(entityHelper, domainEntity.Id);
        });

        return result;
    }

    /// <summary>
    /// Makes the domain's DNS rows match the given list: matching ids are updated, entries without
    /// a matching id become new rows, and stored rows absent from the list are deleted. Example:
    /// stored ids 1 and 2, list with Id=1 and Id=null, gives row 1 updated, a new row inserted, row
    /// 2 deleted, and a return of true.
    /// </summary>
    private bool SyncDomainDns(EntityHelper entityHelper, DomainEntity domain, List<SimpleDomainDnsModel> dnsNames)
    {
        int changed = 0;

        List<DomainDnsEntity> records = entityHelper.FetchCollection<DomainDnsEntity>(DomainDnsFields.FkDomain == domain.Id);
        List<DomainDnsEntity> found = new List<DomainDnsEntity>();

        foreach (var dns in dnsNames)
        {
            // An entry whose Id is null, or whose Id belongs to no row of this domain, creates a
            // new record; ids of other domains are never matched because only this domain's rows
            // were fetched.
            DomainDnsEntity record = records.FirstOrDefault(e => dns.Id is not null && e.Id == dns.Id.GetValueOrDefault()) ?? new DomainDnsEntity
            {
                FkDomain = domain.Id,
                DateCreated = DateTime.Now
            };

            // The DNS name is passed through Slim before saving; IsDirty below is false when the
            // resulting values equal the stored ones.
            record.Dns = dns.Dns.Slim();
            record.ForceDefaultDns = dns.ForceDefaultDns.GetValueOrDefault();

            if (record.IsDirty)
            {
                record.DateModified = DateTime.Now;
                record.Save(entityHelper);
                ++changed;
            }

            // The record is saved before this point, so a new record already has an Id to use as
            // the domain's default DNS; if several entries are flagged Default, the last one wins.
            if (dns.Default == true)
                domain.FkDefaultDns = record.Id;

            // Unchanged records are added too, so they are not deleted by the loop below.
            found.Add(record);
        }

        foreach (var record in records)
        {
            // Contains compares the fetched instances; every kept record was taken from records or
            // newly created, so only rows left out of the list are deleted.
            if (found.Contains(record) == false)
            {
                entityHelper.Delete(record);
                ++changed;
            }
        }

        // True when at least one row was inserted, updated or deleted; a change to FkDefaultDns
        // alone is not counted here and is caught by the domain's IsDirty check.
        return changed > 0;
    }

    /// <summary>
    /// Same matching scheme as SyncDomainDns, applied to the domain's SMTP profiles: update by id,
    /// insert when no id matches, delete stored rows missing from the list.
    /// </summary>
    private bool SyncDomainSmtp(CmsRequestContext requestContext, EntityHelper entityHelper, DomainEntity domain, List<SmtpProfile> smtpProfiles)
    {
        int changed = 0;

        List<DomainSmtpEntity> records = entityHelper.FetchCollection<DomainSmtpEntity>(DomainSmtpFields.FkDomain == domain.Id);
        List<DomainSmtpEntity> found = new List<DomainSmtpEntity>();

        foreach (var smtp in smtpProfiles)
        {
            DomainSmtpEntity record = records.FirstOrDefault(e => smtp.Id is not null && e.Id == smtp.Id.GetValueOrDefault()) ?? new DomainSmtpEntity
            {
                FkDomain = domain.Id,
                CreatedOn = DateTime.Now
            };

            record.Hostname = smtp.Hostname;
            record.Port = smtp.Port;
            record.Account = smtp.Account;
            record.Ssl = smtp.Ssl;
            record.DkimDomain = smtp.DkimDomain;
            record.DkimSelector = smtp.DkimSelector;
            record.DkimPrivate = smtp.DkimPrivateKey;
            record.AddressFrom = smtp.AddressFrom;
            record.AddressFromName = smtp.AddressFromName;
            record.AddressReplyTo = smtp.AddressReplyTo;
            record.AddressReplyToName = smtp.AddressReplyToName;

            // A null or empty password keeps the stored password; a given one is passed through
            // the request's EncryptedKey before storing.
            if (!string.IsNullOrEmpty(smtp.Password))
            {
                record.Password = requestContext.EncryptedKey().Get(smtp.Password);
            }

            if (record.IsDirty)
            {
                record.ModifiedOn = DateTime.Now;
                record.Save(entityHelper);
                ++changed;
            }

            // The callback given to SetValue counts a default change, so switching only the
            // default profile still makes the method return true and the domain gets saved.
            if (smtp.Default == true)
                domain.SetValue(DomainFields.FkDefaultSmtp, record.Id, (d) => { ++changed; });

            found.Add(record);
        }

        foreach (var record in records)
        {
            if (found.Contains(record) == false)
            {
                entityHelper.Delete(record);
                ++changed;
            }
        }

        return changed > 0;
    }

    /// <summary>
    /// Delete domain
    /// </summary>
    public bool Delete(CmsRequestContext requestContext, DomainModel model)
    {
        // A null or zero id is rejected before any database work.
        if ((model.Id ?? 0) == 0)
            throw new Exception("Invalid domain");

        // The domain serving the current request cannot be deleted.
        if (requestContext.Domain.Id == model.Id)
            throw new Exception("You can't delete the current domain");

        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            DomainEntity domain;

            // All deletes, the log entry and the mutation share one transaction; an exception
            // before Commit leaves everything uncommitted.
            entityHelper.Transaction();

            domain = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == model.Id);
            if (domain.Exists() == false)
                throw new Exception("Invalid domain");

            // Dependent rows are deleted before the domain row: DNS names, authorization role
            // links, authorizations and node profiles, then accounts and account links below.
            entityHelper.DeleteEntities<DomainDnsEntity>(DomainDnsFields.FkDomain == model.Id);
            entityHelper.DeleteEntities<DomainAuthorizationRolesEntity>(DomainAuthorizationRolesFields.FkDomain == model.Id);
            entityHelper.DeleteEntities<AuthorizationEntity>(AuthorizationFields.FkDomain == model.Id);
            entityHelper.DeleteEntities<NodeProfileEntity>(NodeProfileFields.FkDomain == model.Id);
            // Accounts are found by joining from the domain through AccountDomain, so the domain
            // row is deleted after them, inside the same transaction.
            entityHelper.DeleteEntities<AccountEntity>(
                new Query(DomainFields.Table)
                    .AddJoin(DomainFields.Relations.AccountDomain)
                    .AddJoin(AccountDomainFields.Relations.Account)
                    .AddCondition(DomainFields.Id == model.Id)
            );
            // The account-domain links are removed after the accounts because the account delete
            // above finds its rows by joining through them.
            entityHelper.DeleteEntities<AccountDomainEntity>(AccountDomainFields.FkDomain == model.Id);
            entityHelper.Delete(domain);

            // The log text uses the name of the requesting account and the id of the deleted
            // domain.
            ApplicationLogging.Log(entityHelper, "Domain", $"{requestContext.Account.Name} deleted domain {domain.Id}");

            DomainEntityMutationHandler.AddMutation(requestContext, entityHelper, model.Id.Value, TypeOfMutation.Deleted);

            entityHelper.Commit();
            return true;
        }
    }

    /// <summary>
    /// Get fields for cookie settings
    /// </summary>
    public virtual DomainCookieSettingsModel GetCookieDetails(uint id)
    {
        using (var entityHelper = EntityHelper.Create())
            return GetCookieDetails(entityHelper, id);
    }

    /// <summary>
    /// Get fields for cookie settings
    /// </summary>
    public virtual DomainCookieSettingsModel GetCookieDetails(EntityHelper entityHelper, uint id)
    {
        // Returns null when no domain has the given id.
        return entityHelper
            .FetchProjection(
                EntityProjectorMapping<DomainCookieSettingsModel>.CreateFromModel(),
                new Query(DomainFields.Table)
                    .AddCondition(DomainFields.Id == id)
            )
            .FirstOrDefault();
    }

    /// <summary>
    /// Get domain details
    /// </summary>
    public virtual DomainModel? GetDetails(uint id)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return GetDetails<DomainModel>(entityHelper, id);
    }

    /// <summary>
    /// Get domain details
    /// </summary>
    public virtual T? GetDetails<T>(uint id)
        where T: class, IDomainSaveModel, new()
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return GetDetails<T>(entityHelper, id);
    }

    /// <summary>
    /// Get domain details
    /// </summary>
    public virtual DomainModel? GetDetails(EntityHelper entityHelper, uint id)
    {
        return GetDetails<DomainModel>(entityHelper, id);
    }

    /// <summary>
    /// Get domain details
    /// </summary>
    public virtual T? GetDetails<T>(EntityHelper entityHelper, uint id)
        where T : class, IDomainSaveModel, new()
    {
        // The projector's fields are taken from the model type T, so callers choose which domain
        // fields they read.
        EntityProjector<T> projector = EntityProjector<T>.CreateFromModel();

        // The left joins keep a domain that has no DNS names or SMTP profiles; grouping lets Merge
        // fold the joined rows into one model per domain.
        Query qry = new Query(DomainFields.Table)
            .AddJoin(DomainFields.Relations.DomainDns, JoinType.Left)
            .AddJoin(DomainFields.Relations.Smtp, JoinType.Left)
            .AddCondition(DomainFields.Id == id)
            .AddGroupingAndFields(projector);

        // Returns null when the id matches no domain.
        return projector.Merge(entityHelper, qry).FirstOrDefault();
    }

    /// <summary>
    /// Lists the SMTP profiles of one domain; an inner join is used, so a domain without profiles
    /// gives an empty list.
    /// </summary>
    public List<SmtpProfile> GetSmtpProfiles(uint? fkDomain)
    {
        // A null domain id is rejected with an explicit exception before a connection is opened.
        if (fkDomain == null) throw new NullReferenceException();

        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            return entityHelper.FetchProjection(
                EntityProjectorMapping<SmtpProfile>.CreateFromModel(),
                new Query(DomainFields.Table)
                    .AddJoin(DomainFields.Relations.Smtp)
                    .AddCondition(DomainSmtpFields.FkDomain == fkDomain)
            );
        }
    }

    /// <summary>
    /// Uses the id of the domain serving the current request.
    /// </summary>
    public virtual List<DomainErrorViewsModel> ErrorViewOverview(CmsRequestContext requestContext)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            return ErrorViewOverview(entityHelper, requestContext, requestContext.Domain.Id);
        }
    }

    /// <summary>
    /// FkDomain.Value throws when the model carries no domain id.
    /// </summary>
    public virtual List<DomainErrorViewsModel> ErrorViewOverview(CmsRequestContext requestContext, DomainErrorViewsModel model)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            return ErrorViewOverview(entityHelper, requestContext, model.FkDomain.Value);
        }
    }

    public virtual List<DomainErrorViewsModel> ErrorViewOverview(CmsRequestContext requestContext, uint fkDomain)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
        {
            return ErrorViewOverview(entityHelper, requestContext, fkDomain);
        }
    }

    /// <summary>
    /// Error views of one domain, ordered by status code.
    /// </summary>
    public virtual List<DomainErrorViewsModel> ErrorViewOverview(EntityHelper entityHelper, CmsRequestContext requestContext, uint fkDomain)
    {
        EntityProjector<DomainErrorViewsModel> projector = EntityProjector<DomainErrorViewsModel>.CreateFromModel();

        Query qry = new Query(DomainErrorViewsFields.Table)
            .AddCondition(DomainErrorViewsFields.FkDomain == fkDomain)
            .AddOrder(DomainErrorViewsFields.StatusCode)
            .AddGroupingAndFields(projector);

        return projector.Merge(entityHelper, qry);
    }

    public virtual DomainErrorViewsModel ErrorViewDetails(CmsRequestContext requestContext, uint fkErrorView)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return ErrorViewDetails(entityHelper, requestContext, fkErrorView);
    }

    public virtual DomainErrorViewsModel ErrorViewDetails(EntityHelper entityHelper, CmsRequestContext requestContext, uint fkErrorView)
    {
        EntityProjector<DomainErrorViewsModel> projector = EntityProjector<DomainErrorViewsModel>.CreateFromModel();

        Query qry = new Query(DomainErrorViewsFields.Table)
            .AddCondition(DomainErrorViewsFields.Id == fkErrorView)
            .AddGroupingAndFields(projector);

        // Returns null when no error view has the given id.
        return projector.Merge(entityHelper, qry).FirstOrDefault();
    }

    public virtual DomainErrorViewsModel ErrorViewSave(CmsRequestContext requestContext, uint fkDomain, DomainErrorViewsModel model)
    {
        using (EntityHelper entityHelper = EntityHelper.Create())
            return ErrorViewSave(entityHelper, requestContext, fkDomain, model);
    }

    /// <summary>
    /// Creates or updates one error view; there is no lock, transaction or mutation record here.
    /// </summary>
    public virtual DomainErrorViewsModel ErrorViewSave(EntityHelper entityHelper, CmsRequestContext requestContext, uint fkDomain, DomainErrorViewsModel model)
    {
        // When model.Id matches an existing record, that record keeps its own FkDomain; the
        // fkDomain argument is used only for a new record.
        DomainErrorViewsEntity record = entityHelper.FetchEntity<DomainErrorViewsEntity>(DomainErrorViewsFields.Id == model.Id)
            ?? new DomainErrorViewsEntity { FkDomain = fkDomain };

        record.StatusCode = model.StatusCode;
        record.FkNodeLayout = model.FkNodeLayout;
        record.FkNodeView = model.FkNodeView;

        // Nothing is saved when the status code, layout and view are unchanged, but the details
        // are still returned.
        if (record.IsDirty)
        {
            record.DateModified = DateTime.Now;
            record.Save(entityHelper);
        }

        // Reads the record back by its Id; a new record has its Id once the save above has run.
        return ErrorViewDetails(entityHelper, requestContext, record.Id);
    }
}
