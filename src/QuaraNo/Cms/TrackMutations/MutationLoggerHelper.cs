using System;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Http;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.TrackMutations
{
    /// <summary>
    /// Writes mutation rows and keeps the source ids (one source row per entity type, named after
    /// it).
    /// </summary>
    public class MutationLoggerHelper
    {
        /// <summary>
        /// Set in HttpContext.Items when a request recorded a mutation; the middleware then wakes
        /// the handlers.
        /// </summary>
        public const string RequestItemKey = "QuaraNo.Cms.TrackMutations.Mutated";

        private readonly ConcurrentDictionary<string, uint> sources = new ConcurrentDictionary<string, uint>();
        protected readonly IHttpContextAccessor HttpContextAccessor;

        public MutationLoggerHelper(IHttpContextAccessor httpContextAccessor)
        {
            HttpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// The source id of the entity type, added on first use (on its own connection, so it
        /// never waits for a caller's transaction).
        /// </summary>
        public virtual uint GetSource(Type entityType)
        {
            var name = entityType.Name;
            return sources.GetOrAdd(name, n =>
            {
                using (var entityHelper = EntityHelper.Create())
                {
                    var source = entityHelper.FetchEntity<TrackMutationsSourceEntity>(TrackMutationsSourceFields.Name == n);
                    if (source == null || !source.IsExisting)
                    {
                        source = new TrackMutationsSourceEntity() { Name = n, DateCreated = DateTime.Now };
                        source.Save(entityHelper);
                    }
                    return source.Id;
                }
            });
        }

        public virtual void AddMutation(CmsRequestContext requestContext, EntityHelper entityHelper, uint fkSource, uint id, TypeOfMutation typeOfMutation)
        {
            var now = DateTime.Now;
            new TrackMutationsEntity()
            {
                FkSource = fkSource,
                FkMutation = id,
                TypeOfMutation = typeOfMutation,
                FkAccount = requestContext?.Account?.Id,
                DateCreated = now,
                DateModified = now
            }.Save(entityHelper);

            var httpContext = HttpContextAccessor?.HttpContext;
            if (httpContext != null)
                httpContext.Items[RequestItemKey] = true;
        }
    }
}
