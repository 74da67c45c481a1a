/*
 * Works out what the request's account may do on the request's domain, all at once in the
 * constructor. It reads the account's AccountAuthorizationEntity rows and matches them against the
 * authorization service's cached list. From those matches it follows each authorization's Children
 * breadth-first, skipping any bound to another domain. It then flattens the roles of everything
 * reached. The later checks only read these lists, and with no account they stay empty and HasRole
 * is always false.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Authentication
{
    /// <summary>
    /// What the request's account holds on the request's domain: its authorizations (with the
    /// ones they include) and their roles.
    /// </summary>
    public class CmsAuthorizationContext
    {
        /// <summary>
        /// Null when the request has no account; the constructor then stops early and both lists
        /// stay empty.
        /// </summary>
        public readonly uint? FkAccount;
        protected readonly List<CmsAuthorizationModel> AccountAuthorizations;
        protected readonly List<CmsAuthorizationRoles> Roles;

        public CmsAuthorizationContext(CmsRequestContext requestContext)
        {
            FkAccount = requestContext.Account?.Id;
            AccountAuthorizations = new List<CmsAuthorizationModel>();
            Roles = new List<CmsAuthorizationRoles>();
            if (FkAccount == null)
                return;

            List<uint> ids;
            using (var entityHelper = EntityHelper.Create())
            {
                // Only the account's links that carry an FkAuthentication take part.
                ids = entityHelper.FetchCollection<AccountAuthorizationEntity>(AccountAuthorizationFields.FkAcccount == FkAccount.Value)
                    .Where(a => a.FkAuthentication != null).Select(a => a.FkAuthentication.Value).ToList();
            }

            // The models come from the service's cached collection, not from the database; without
            // the service no authorization is found.
            var all = requestContext.GetService<ICmsAuthorizationService>()?.Current.List ?? new List<CmsAuthorizationModel>();
            var fkDomain = requestContext.Domain?.Id;
            // A model with a null Id is compared as 0 here.
            var pending = new Queue<CmsAuthorizationModel>(all.Where(a => ids.Contains(a.Id.GetValueOrDefault())));
            while (pending.Count > 0)
            {
                var authorization = pending.Dequeue();
                // Skipping one already added means a child shared by two parents, or a loop in
                // Children, is handled only once.
                if (AccountAuthorizations.Contains(authorization))
                    continue;
                // An authorization bound to a domain counts only on that domain, or when the
                // request has no domain. A skipped one's children are never queued through it.
                if (authorization.FkDomain != null && fkDomain != null && authorization.FkDomain != fkDomain)
                    continue;

                AccountAuthorizations.Add(authorization);
                authorization.Children?.ForEach(pending.Enqueue);
            }
            // Roles are de-duplicated on their stored value before the cast, so each role appears
            // once.
            Roles = AccountAuthorizations.Where(a => a.Roles != null).SelectMany(a => a.Roles)
                .Distinct().Select(r => (CmsAuthorizationRoles)r).ToList();
        }

        public List<CmsAuthorizationRoles> GetRoles()
        {
            return Roles;
        }

        public List<CmsAuthorizationModel> Authorizations()
        {
            return AccountAuthorizations;
        }

        /// <summary>
        /// The signed-in roles pass for any account, every role for an Administrator.
        /// </summary>
        public bool HasRole(CmsAuthorizationRoles role)
        {
            if (FkAccount == null)
                return false;
            // Authenticated passes for any account, and Administrator stands in for every role.
            return role == CmsAuthorizationRoles.Authenticated || Roles.Contains(role) || Roles.Contains(CmsAuthorizationRoles.Administrator);
        }

        public bool HasAuthorization(uint fkAuthorization)
        {
            // Searches the expanded list, so an authorization reached only as a child also counts.
            return AccountAuthorizations.Any(a => a.Id == fkAuthorization);
        }

        public bool HasAuthorization(string label)
        {
            // A null or empty label never matches, even if a model has no label.
            return !string.IsNullOrEmpty(label) && AccountAuthorizations.Any(a => a.Label == label);
        }
    }
}
