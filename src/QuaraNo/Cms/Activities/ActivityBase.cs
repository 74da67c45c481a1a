using System;
using Newtonsoft.Json;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Activities
{
    /// <summary>
    /// An activity stream entry: the subclass is stored as JSON under the activity of its label.
    /// Progress 100 means done, -1 failed or expired.
    /// </summary>
    public abstract class ActivityBase<TSelf> : IActivity
        where TSelf : ActivityBase<TSelf>
    {
        [JsonIgnore]
        public uint? Id { get; set; }

        [JsonIgnore]
        public short? Progress { get; set; }

        public string Error { get; set; }

        [JsonIgnore]
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// The account the entry belongs to; only its id is stored.
        /// </summary>
        [JsonIgnore]
        public iAccountModel Account { get; set; }

        [JsonIgnore]
        public string Label => CmsActivitiesService.LabelOf(typeof(TSelf));

        /// <summary>
        /// Takes the stored state of the row the object was read from.
        /// </summary>
        public virtual void SetEntity(ActivityStreamEntity entity)
        {
            if (entity == null)
                return;

            Id = entity.Id;
            Progress = entity.Progress;
            DateCreated = entity.DateCreated;
        }

        public virtual bool Save(CmsRequestContext requestContext)
        {
            try
            {
                using (var entityHelper = EntityHelper.Create())
                {
                    return Save(entityHelper, requestContext);
                }
            }
            catch (Exception)
            {
                // A failed save is reported through the result, as the callers check it.
                return false;
            }
        }

        /// <summary>
        /// Inserts or updates the stream row through the given helper, so it commits with the
        /// caller's transaction.
        /// </summary>
        public virtual bool Save(EntityHelper entityHelper, CmsRequestContext requestContext)
        {
            return CmsActivitiesService.Save(entityHelper, requestContext, this, typeof(TSelf));
        }
    }
}
