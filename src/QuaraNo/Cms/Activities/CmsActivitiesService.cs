/*
 * Stores activity objects of any IActivity type as JSON rows and reads them back typed. Each type
 * maps to a label through LabelOf. The first Save for a label creates its ActivityEntity, and
 * every instance creates or updates one ActivityStreamEntity that points to it. FetchById returns
 * only entries under the requested type's label and restores Id, Progress and DateCreated from the
 * row. Save writes Id and DateCreated back onto the object passed in.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Activities
{
    /// <summary>
    /// Stores activities: one ActivityEntity per label (with the type name that reads its data
    /// back) and one ActivityStreamEntity per instance, holding the instance as JSON.
    /// </summary>
    public class CmsActivitiesService : ICmsActivitiesService
    {
        /// <summary>
        /// Caches the label per type, so each type's attribute is read once. The cache is static,
        /// shared by all instances and kept for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, string> labels = new ConcurrentDictionary<Type, string>();

        protected readonly ILogger Logger;

        public CmsActivitiesService(ILogger<CmsActivitiesService> logger)
        {
            Logger = logger;
        }

        public virtual string GetActivityLabel<T>()
        {
            return LabelOf(typeof(T));
        }

        public virtual T FetchById<T>(uint? id) where T : class, IActivity
        {
            if (id == null)
                return null;

            using (var entityHelper = EntityHelper.Create())
            {
                var activity = entityHelper.FetchEntity<ActivityEntity>(ActivityFields.Label == LabelOf(typeof(T)));
                if (activity == null || !activity.IsExisting)
                    return null;

                // Both the label lookup and the FkActivity condition must match, so an id that
                // belongs to another activity type gives null instead of being read as T.
                var entity = entityHelper.FetchEntity<ActivityStreamEntity>(ActivityStreamFields.Id == id.Value & ActivityStreamFields.FkActivity == activity.Id);
                if (entity == null || !entity.IsExisting || string.IsNullOrEmpty(entity.ObjData))
                    return null;

                // Id and Progress are then taken from the row, overriding whatever the stored JSON
                // holds.
                var result = JsonConvert.DeserializeObject<T>(entity.ObjData);
                if (result == null)
                    return null;

                result.Id = entity.Id;
                result.Progress = entity.Progress;
                // Set only when T has a property named DateCreated.
                typeof(T).GetProperty("DateCreated")?.SetValue(result, entity.DateCreated);
                return result;
            }
        }

        /// <summary>
        /// The ActivityLabel of the type; the type name when it has none.
        /// </summary>
        public static string LabelOf(Type type)
        {
            // Only an attribute declared on the type itself counts, not one inherited from a base
            // class.
            return labels.GetOrAdd(type, t => t.GetCustomAttribute<ActivityLabelAttribute>(false)?.Label ?? t.Name);
        }

        internal static bool Save(EntityHelper entityHelper, CmsRequestContext requestContext, IActivity activity, Type type)
        {
            var now = DateTime.Now;
            var label = LabelOf(type);

            var activityEntity = entityHelper.FetchEntity<ActivityEntity>(ActivityFields.Label == label);
            // The first Save for a label creates its ActivityEntity. A later Save with the same
            // label reuses it and leaves its ObjectType unchanged.
            if (activityEntity == null || !activityEntity.IsExisting)
            {
                activityEntity = new ActivityEntity()
                {
                    Label = label,
                    ObjectType = type.FullName,
                    DateCreated = now,
                    DateModified = now
                };
                activityEntity.Save(entityHelper);
            }

            ActivityStreamEntity entity = null;
            // An Id that matches no row falls through to a new entry with a new id, which is then
            // written back to the activity.
            if (activity.Id.HasValue)
                entity = entityHelper.FetchEntity<ActivityStreamEntity>(ActivityStreamFields.Id == activity.Id.Value);

            // An existing entry keeps the FkActivity it was created with.
            if (entity == null || !entity.IsExisting)
            {
                entity = new ActivityStreamEntity()
                {
                    FkActivity = activityEntity.Id,
                    DateCreated = now
                };
            }

            // The owner is the account on the activity; a new entry without one belongs to the
            // account of the request.
            entity.FkAccount = AccountIdOf(activity) ?? entity.FkAccount ?? requestContext?.Account?.Id;
            // The whole object, Id and Progress included, goes into ObjData.
            entity.ObjData = JsonConvert.SerializeObject(activity, type, new JsonSerializerSettings());
            entity.Progress = activity.Progress;
            entity.DateModified = now;
            entity.Save(entityHelper);

            // Writing the id back lets a later Save of the same object update this entry instead
            // of adding another.
            activity.Id = entity.Id;
            type.GetProperty("DateCreated")?.SetValue(activity, entity.DateCreated);
            return true;
        }

        private static uint? AccountIdOf(IActivity activity)
        {
            // Found by property name on the runtime type. A missing property, or a value that is
            // not an iAccountModel, gives null.
            var account = activity.GetType().GetProperty("Account")?.GetValue(activity) as QuaraNo.Cms.Account.iAccountModel;
            return account?.Id;
        }
    }
}
