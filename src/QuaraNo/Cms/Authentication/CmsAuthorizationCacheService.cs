/*
 * Serves the full set of authorizations from a CacheMethodOutput that calls Load whenever it
 * rebuilds. Load reads all authorization, role and child rows at once and links each authorization
 * to its children within the same list, so callers can walk the hierarchy without further queries.
 * Save writes an authorization with its role and child rows in one transaction. It then forces a
 * reload so that the returned model comes from the fresh list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Authentication
{
    /// <summary>
    /// Keeps all authorizations with their roles and children in memory; read again when the
    /// authorization or role rows change, after a save, ForceUpdate or five minutes.
    /// </summary>
    public class CmsAuthorizationCacheService : ICmsAuthorizationService
    {
        protected readonly CacheMethodOutput<CmsAuthorizationCollection> Cache;

        public CmsAuthorizationCacheService()
        {
            // AuthorizationChild rows are not a dependency. Save relies on ForceUpdate to pick up
            // their changes, and other child changes appear at the latest after 300 seconds.
            Cache = new CacheMethodOutput<CmsAuthorizationCollection>
            {
                TimeoutSeconds = 300,
                Dependencies = new List<iEntityField> { AuthorizationFields.DateModified, DomainAuthorizationRolesFields.DateModified },
                MethodCall = Load
            };
        }

        /// <summary>
        /// Every read goes through the cache, so reads on either side of a refresh can return
        /// different collections. Keep one reference when several lookups must agree.
        /// </summary>
        public CmsAuthorizationCollection Current => Cache.GetObject();

        public void ForceUpdate()
        {
            Cache.ForceUpdate();
        }

        public virtual CmsAuthorizationModel Save(CmsRequestContext requestContext, CmsAuthorizationViewModel model)
        {
            if (model == null)
                return null;

            var now = DateTime.Now;
            uint id;
            using (var entityHelper = EntityHelper.Create())
            {
                entityHelper.Transaction();
                var entity = model.Id != null ? entityHelper.FetchEntity<AuthorizationEntity>(AuthorizationFields.Id == model.Id.Value) : null;
                // An id that finds no row returns null and commits nothing, rather than creating a
                // new authorization.
                if (model.Id != null && entity == null)
                    return null;

                entity ??= new AuthorizationEntity { DateCreated = now };
                entity.Label = model.Label;
                entity.Description = model.Description;
                entity.AuthorizationType = model.AuthorizationType;
                entity.FkDomain = model.FkDomain;
                entity.DateModified = now;
                // Saved first so that a new authorization has its id before the link rows are
                // written.
                entity.Save(entityHelper);
                id = entity.Id;

                // Roles and children are replaced, not merged, so a null list removes all existing
                // links.
                entityHelper.DeleteEntities<DomainAuthorizationRolesEntity>(DomainAuthorizationRolesFields.FkAuthorization == id);
                foreach (var role in model.Roles?.Distinct() ?? Enumerable.Empty<uint>())
                {
                    // Each role row copies the authorization's FkDomain.
                    new DomainAuthorizationRolesEntity { FkAuthorization = id, FkDomain = model.FkDomain, FkRole = role, DateCreated = now, DateModified = now }.Save(entityHelper);
                }

                entityHelper.DeleteEntities<AuthorizationChildEntity>(AuthorizationChildFields.FkAuthorization == id);
                // A link from an authorization to itself is dropped.
                foreach (var child in model.FkAuthChildren?.Where(c => c != id).Distinct() ?? Enumerable.Empty<uint>())
                {
                    new AuthorizationChildEntity { FkAuthorization = id, FkAuthorizationChild = child, DateCreated = now }.Save(entityHelper);
                }
                entityHelper.Commit();
            }

            // Reloads after the commit, so the result includes the new rows and children.
            ForceUpdate();
            return Current.List.FirstOrDefault(a => a.Id == id);
        }

        protected virtual CmsAuthorizationCollection Load()
        {
            using (var entityHelper = EntityHelper.Create())
            {
                // The `!= null` conditions select every row that has a role, a child or an id set.
                var roles = entityHelper.FetchCollection<DomainAuthorizationRolesEntity>(DomainAuthorizationRolesFields.FkRole != null);
                var children = entityHelper.FetchCollection<AuthorizationChildEntity>(AuthorizationChildFields.FkAuthorizationChild != null);
                var list = entityHelper.FetchCollection<AuthorizationEntity>(AuthorizationFields.Id != null)
                    .Select(a => new CmsAuthorizationModel
                    {
                        Id = a.Id,
                        Label = a.Label,
                        Description = a.Description,
                        AuthorizationType = a.AuthorizationType,
                        FkDomain = a.FkDomain,
                        Roles = roles.Where(r => r.FkAuthorization == a.Id).Select(r => r.FkRole.Value).Distinct().ToList()
                    }).ToList();

                foreach (var authorization in list)
                {
                    var childIds = children.Where(c => c.FkAuthorization == authorization.Id).Select(c => c.FkAuthorizationChild).ToList();
                    // Children are the same model objects as in the list, so each child's own
                    // Children are filled too, and child ids without an authorization row are
                    // dropped. For example, rows 1→2 and 2→3 give authorization 1 a child 2 whose
                    // Children hold 3.
                    authorization.Children = list.Where(c => childIds.Contains(c.Id)).ToList();
                }
                return new CmsAuthorizationCollection { List = list };
            }
        }
    }
}
