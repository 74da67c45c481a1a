/*
 * Maps account rows to CmsAccountModel and keeps the account's link rows, credentials and counters
 * up to date. Read methods build models from AccountEntity. GetDetails merges the account's direct
 * domain links with the domains of its authorizations, taken from the cached authorization
 * service. Save methods first check that the e-mail address is unused, write through EntityHelper,
 * record a mutation and reread the details. Credential and bookkeeping methods mostly write single
 * columns with UpdateDirect on a helper the caller passes in. The failed counter and IsLockedOut
 * together form a lockout window measured from the latest failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// Reads and writes accounts: details with domains and authorizations, saves by the user or
    /// an account manager, password, 2FA secret and the sign-in bookkeeping.
    /// </summary>
    public class CmsAccountHelper
    {
        /// <summary>
        /// Wrong passwords in a row after which sign-in is refused for LockoutMinutes.
        /// </summary>
        public const int MaxFailedCounter = 5;
        /// <summary>
        /// The lockout is counted from DateFailed, the time of the most recent failure, not the
        /// first one.
        /// </summary>
        public const int LockoutMinutes = 15;

        /// <summary>
        /// SetPassword uses it both to check the rules and to hash.
        /// </summary>
        public readonly AccountPasswordHelper AccountPasswordHelper;

        public CmsAccountHelper(AccountPasswordHelper accountPasswordHelper)
        {
            AccountPasswordHelper = accountPasswordHelper;
        }

        #region read

        /// <summary>
        /// Returns null for a null id or a missing account. Domains come from two sources: the
        /// AccountDomain links and the domains of the authorizations the account holds. A domain
        /// reached only through an authorization therefore still appears, with a null Name when the
        /// domain cache lacks it.
        /// </summary>
        public virtual CmsAccountModel GetDetails(CmsRequestContext requestContext, uint? id)
        {
            if (id == null)
                return null;

            using (var entityHelper = EntityHelper.Create())
            {
                // Ids are read and mapped inside one helper, which is disposed before the model is
                // returned.
                var account = GetAccount(entityHelper, id.Value);
                if (account == null)
                    return null;

                var domainIds = entityHelper.FetchCollection<AccountDomainEntity>(AccountDomainFields.FkAccount == id.Value)
                    .Select(d => d.FkDomain).ToList();
                // Links with a null FkAuthentication are skipped. The remaining ids are matched
                // against the cached authorization list, so links to authorizations that are not
                // in that list are dropped.
                var authorizationIds = entityHelper.FetchCollection<AccountAuthorizationEntity>(AccountAuthorizationFields.FkAcccount == id.Value)
                    .Where(a => a.FkAuthentication != null).Select(a => a.FkAuthentication.Value).ToList();
                // When GetService yields null, the account shows no authorizations at all.
                var authorizations = (requestContext.GetService<ICmsAuthorizationService>()?.Current.List ?? new List<CmsAuthorizationModel>())
                    .Where(a => a.Id != null && authorizationIds.Contains(a.Id.Value)).ToList();

                var domains = requestContext.DomainCache();
                // For example, direct links {1,2} plus authorizations in domains 2 and 3 give
                // domains 1, 2 and 3, each listing the authorizations that belong to it.
                account.Domains = domainIds.Union(authorizations.Select(a => a.FkDomain)).Distinct()
                    .Select(fkDomain => new CmsAccountDomain
                    {
                        FkDomain = fkDomain,
                        Name = domains.FirstOrDefault(d => d.Id == fkDomain)?.Name,
                        Authorizations = authorizations.Where(a => a.FkDomain == fkDomain)
                            .Select(a => new CmsAccountDomainAuthentication { Id = a.Id, Label = a.Label })
                            .ToList()
                    }).ToList();
                return account;
            }
        }

        public virtual CmsAccountModel GetAccount(EntityHelper entityHelper, uint id)
        {
            // The cast holds because the overload below only ever builds a CmsAccountModel or
            // returns null. A missing row gives null.
            return GetAccount(entityHelper, entityHelper.FetchEntity<AccountEntity>(AccountFields.Id == id)) as CmsAccountModel;
        }

        /// <summary>
        /// Copies only what the model exposes. The password hash and 2FA secret are never copied;
        /// only the existence of a secret is kept, as Has2Fa.
        /// </summary>
        public virtual iAccountModel GetAccount(EntityHelper entityHelper, AccountEntity entity)
        {
            if (entity == null)
                return null;

            return new CmsAccountModel
            {
                Id = entity.Id,
                Name = entity.Name,
                Email = entity.Email,
                IsActive = entity.IsActive,
                Origin = entity.Origin,
                PasswordChangeRequired = entity.PasswordChangeRequired,
                DateAccess = entity.DateAccess,
                DateSignIn = entity.DateSignIn,
                DateCreated = entity.DateCreated,
                Has2Fa = !string.IsNullOrEmpty(entity.Secret2Fa)
            };
        }

        /// <summary>
        /// The account, when it may use the domain: it is bound to it, or to no domain at all.
        /// </summary>
        public virtual iAccountModel GetAccountById(EntityHelper entityHelper, IDomainEntity domain, uint id)
        {
            var account = GetAccount(entityHelper, id);
            // Without a domain there is nothing to check against, so the account is returned as
            // found.
            if (account == null || domain == null)
                return account;

            var domainIds = entityHelper.FetchCollection<AccountDomainEntity>(AccountDomainFields.FkAccount == id).Select(d => d.FkDomain).ToList();
            // An account with no domain links may use any domain. For example, links {4,7} allow
            // domain 7 and give null for domain 9.
            return domainIds.Count == 0 || domainIds.Contains(domain.Id) ? account : null;
        }

        /// <summary>
        /// The account whose e-mail address or user name is the login.
        /// </summary>
        public virtual AccountEntity FetchByLogin(EntityHelper entityHelper, string login)
        {
            // Trimmed so that stray spaces from a form still match. The e-mail column is tried
            // first, so a user name equal to another account's e-mail address finds that other
            // account.
            login = login?.Trim();
            if (string.IsNullOrEmpty(login))
                return null;

            return entityHelper.FetchEntity<AccountEntity>(AccountFields.Email == login)
                ?? entityHelper.FetchEntity<AccountEntity>(AccountFields.Username == login);
        }
        #endregion

        #region save

        /// <summary>
        /// The signed-in account changes its own name and e-mail address.
        /// </summary>
        public virtual iAccountModel SaveAccountByUser(CmsRequestContext requestContext, SimpleAccountModel model)
        {
            var id = requestContext.Account?.Id;
            // The id comes from the request's signed-in account, never from the model, so a user
            // can only change their own row. An address already used by another account returns
            // null with nothing written.
            if (id == null || model == null || IsEmailInUse(model.Email, id))
                return null;

            using (var entityHelper = EntityHelper.Create())
            {
                // No transaction is opened: the update and the mutation record run one after the
                // other on the same helper.
                entityHelper.UpdateDirect(new AccountEntity
                {
                    Name = model.Name,
                    Email = model.Email?.Trim(),
                    DateModified = DateTime.Now
                }, AccountFields.Id == id.Value);
                requestContext.GetService<DefaultMutationHandler<AccountEntity>>().AddMutation(requestContext, entityHelper, id.Value, TypeOfMutation.Update);
            }
            // Rereads through a new helper, so the result shows the stored values together with
            // domains and authorizations.
            return GetDetails(requestContext, id);
        }

        /// <summary>
        /// Makes a temporary upload the signed-in account's avatar: {account id}.{ext} in the
        /// private avatar folder, replacing an earlier one.
        /// </summary>
        public virtual void SaveAvatar(CmsRequestContext requestContext, string tempFileKey)
        {
            var id = requestContext.Account?.Id;
            var mediaHelper = requestContext.GetService<MediaHelper>();
            var upload = mediaHelper.GetTemporaryUpload(tempFileKey);
            // Nothing happens without a signed-in account or when the key finds no upload.
            if (id == null || upload == null)
                return;

            // CreateDirectory returns the folder when it already exists, so only the first avatar
            // creates it.
            var folder = Directory.CreateDirectory(requestContext.ApplicationInfo().AvatarPrivatePath);
            // Deleting every "{id}.*" file first stops a new extension from leaving the old image
            // behind, for example 12.png replaced by 12.jpg. The dot in the pattern keeps account
            // 12 from matching 123.png.
            foreach (var old in folder.GetFiles(id + ".*"))
                old.Delete();
            // The extension comes from the uploaded file name. The file is moved, not copied, and
            // the temporary entry is removed only after the move.
            upload.TemporaryFile.MoveTo(Path.Combine(folder.FullName, id + Path.GetExtension(upload.Filename)));
            mediaHelper.DeleteTemporaryUpload(upload.Key);
        }

        /// <summary>
        /// An account manager creates or changes an account with its domains and authorizations.
        /// </summary>
        public virtual iAccountModel SaveAccount(CmsRequestContext requestContext, SimpleAccountModel model)
        {
            // For a new account model.Id is null, so any existing use of the address blocks the
            // save. On an edit the account may keep its own address.
            if (model == null || IsEmailInUse(model.Email, model.Id))
                return null;

            uint id;
            using (var entityHelper = EntityHelper.Create())
            {
                // The row, the domain links, the authorization links and the mutation record are
                // committed together.
                entityHelper.Transaction();
                id = SaveAccountDetails(entityHelper, requestContext, model);
                entityHelper.Commit();
            }
            // The details are read after the helper is disposed, through a new helper.
            return GetDetails(requestContext, id);
        }

        /// <summary>
        /// Inserts or updates the account row and replaces its domain and authorization links,
        /// within the caller's helper (and transaction). Returns the account id.
        /// </summary>
        public virtual uint SaveAccountDetails(EntityHelper entityHelper, CmsRequestContext requestContext, SimpleAccountModel model)
        {
            var now = DateTime.Now;
            // A model id that matches no row falls through to creating a new account with a new
            // id, rather than failing.
            var entity = model.Id != null ? entityHelper.FetchEntity<AccountEntity>(AccountFields.Id == model.Id.Value) : null;
            if (entity == null)
            {
                // Origin, the zero counter and DateCreated are set only on creation, so an edit
                // never changes them.
                entity = new AccountEntity
                {
                    Origin = model.Origin ?? eAccountOrigin.INTERNAL,
                    FailedCounter = 0,
                    DateCreated = now
                };
            }
            entity.Name = model.Name;
            entity.Email = model.Email?.Trim();
            // A missing IsActive deactivates the account, on creation and on edit alike. A null
            // PasswordChangeRequired, by contrast, keeps the stored value.
            entity.IsActive = model.IsActive ?? false;
            if (model.PasswordChangeRequired != null)
                entity.PasswordChangeRequired = model.PasswordChangeRequired;
            entity.DateModified = now;
            // Taken before Save, because after saving the entity always counts as existing.
            var typeOfMutation = entity.IsExisting ? TypeOfMutation.Update : TypeOfMutation.Create;
            entity.Save(entityHelper);

            // A null Domains list leaves all links untouched, while an empty list removes them
            // all.
            if (model.Domains != null)
            {
                // Entries without FkDomain are skipped, and a domain listed twice is saved once.
                var domains = model.Domains.Where(d => d?.FkDomain != null).ToList();
                entityHelper.DeleteEntities<AccountDomainEntity>(AccountDomainFields.FkAccount == entity.Id);
                foreach (var fkDomain in domains.Select(d => d.FkDomain.Value).Distinct())
                {
                    new AccountDomainEntity { FkAccount = entity.Id, FkDomain = fkDomain, DateCreated = now, DateModified = now }.Save(entityHelper);
                }

                entityHelper.DeleteEntities<AccountAuthorizationEntity>(AccountAuthorizationFields.FkAcccount == entity.Id);
                // Authorizations are flattened across all model domains and deduplicated. The
                // domain they were listed under is therefore not stored with them.
                var authorizationIds = model.Domains.Where(d => d?.Authorizations != null)
                    .SelectMany(d => d.Authorizations).Where(a => a?.Id != null).Select(a => a.Id.Value).Distinct();
                foreach (var fkAuthorization in authorizationIds)
                {
                    new AccountAuthorizationEntity { FkAcccount = entity.Id, FkAuthentication = fkAuthorization, DateCreated = now, DateModified = now }.Save(entityHelper);
                }
            }
            // Recorded in the caller's transaction; the account search index picks it up once committed.
            requestContext.GetService<DefaultMutationHandler<AccountEntity>>().AddMutation(requestContext, entityHelper, entity.Id, typeOfMutation);
            return entity.Id;
        }

        /// <summary>
        /// exceptId lets an account keep its own address. A blank address never counts as in use,
        /// so several accounts may have none.
        /// </summary>
        protected virtual bool IsEmailInUse(string email, uint? exceptId)
        {
            email = email?.Trim();
            if (string.IsNullOrEmpty(email))
                return false;

            using (var entityHelper = EntityHelper.Create())
            {
                var other = entityHelper.FetchEntity<AccountEntity>(AccountFields.Email == email);
                // For example, the address of account 5 checked with exceptId 5 gives false; with
                // exceptId 6 or null it gives true.
                return other != null && other.Id != exceptId;
            }
        }
        #endregion

        #region credentials and bookkeeping

        /// <summary>
        /// Stores the hash of a password that meets the rules; a forced change is then done.
        /// </summary>
        public virtual bool SetPassword(EntityHelper entityHelper, iAccountModel account, string password)
        {
            // A password that fails the rules returns false without writing anything; the caller
            // decides how to report it.
            if (account?.Id == null || AccountPasswordHelper.ValidatePasswordRequirements(password) != PasswordValidation.Ok)
                return false;

            // Returns whether a row was updated. The same write also clears
            // PasswordChangeRequired.
            return entityHelper.UpdateDirect(new AccountEntity
            {
                PasswordHash = AccountPasswordHelper.HashPassword(password),
                PasswordChangeRequired = false,
                DateModified = DateTime.Now
            }, AccountFields.Id == account.Id.Value) > 0;
        }

        /// <summary>
        /// Stores the verified 2FA secret with the signed-in account.
        /// </summary>
        public virtual bool Set2Fa(CmsRequestContext requestContext, Login2FaHelper login2FaHelper)
        {
            var id = requestContext.Account?.Id;
            // An empty key returns false. A blank Secret2Fa would read as 2FA being off, both in
            // Has2Fa and at sign-in.
            if (id == null || string.IsNullOrEmpty(login2FaHelper?.SecretKey))
                return false;

            using (var entityHelper = EntityHelper.Create())
            {
                // Opens its own helper rather than taking one from the caller.
                return entityHelper.UpdateDirect(new AccountEntity { Secret2Fa = login2FaHelper.SecretKey, DateModified = DateTime.Now }, AccountFields.Id == id.Value) > 0;
            }
        }

        public virtual void ResetFailedCounter(EntityHelper entityHelper, iAccountModel account)
        {
            if (account?.Id == null)
                return;
            // Only the counter is cleared. DateFailed stays, and IsLockedOut ignores it once the
            // count is below MaxFailedCounter.
            entityHelper.UpdateDirect(new AccountEntity { FailedCounter = 0 }, AccountFields.Id == account.Id.Value);
        }

        /// <summary>
        /// Counts a failed sign-in (wrong password or code).
        /// </summary>
        public virtual void AddFailedCounter(EntityHelper entityHelper, AccountEntity account)
        {
            var now = DateTime.Now;
            // Failures further apart than the lockout time start the count again.
            var counter = account.DateFailed?.AddMinutes(LockoutMinutes) > now ? account.FailedCounter.GetValueOrDefault() : 0;
            // For example, a counter of 4 with the last failure 10 minutes ago becomes 5 and locks
            // the account; with the last failure 20 minutes ago it becomes 1. The passed entity is
            // updated too, so later checks on the same object see the new values.
            account.FailedCounter = counter + 1;
            account.DateFailed = now;
            entityHelper.UpdateDirect(new AccountEntity { FailedCounter = account.FailedCounter, DateFailed = now }, AccountFields.Id == account.Id);
        }

        /// <summary>
        /// Too many failed sign-ins within the last LockoutMinutes.
        /// </summary>
        public virtual bool IsLockedOut(AccountEntity account)
        {
            // Both conditions must hold. Five failures with the last one 16 minutes ago no longer
            // lock the account, and the next failure starts the count again at 1.
            return account.FailedCounter.GetValueOrDefault() >= MaxFailedCounter
                && account.DateFailed?.AddMinutes(LockoutMinutes) > DateTime.Now;
        }

        public virtual void SetSignInDate(EntityHelper entityHelper, iAccountModel account)
        {
            if (account?.Id == null)
                return;
            var now = DateTime.Now;
            // A sign-in also counts as access, so both dates get the same instant.
            entityHelper.UpdateDirect(new AccountEntity { DateSignIn = now, DateAccess = now }, AccountFields.Id == account.Id.Value);
        }

        public virtual void UpdateDateSendAccessEmail(iAccountModel account)
        {
            if (account?.Id == null)
                return;
            // Uses its own helper rather than one from the caller.
            using (var entityHelper = EntityHelper.Create())
            {
                entityHelper.UpdateDirect(new AccountEntity { DateSendAccessEmail = DateTime.Now }, AccountFields.Id == account.Id.Value);
            }
        }
        #endregion
    }
}
