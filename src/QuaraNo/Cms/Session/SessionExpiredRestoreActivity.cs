using System;
using Newtonsoft.Json;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// Remembers which account an expired session belonged to, so signing in again as that
    /// account (LoginExpired) continues the session. Used once (Progress 100).
    /// </summary>
    [ActivityLabel("SessionExpiredRestore")]
    public class SessionExpiredRestoreActivity : ActivityBase<SessionExpiredRestoreActivity>
    {
        public int Random { get; set; }
        public uint? FkSession { get; set; }
        public uint? FkAccount { get; set; }

        /// <summary>
        /// The open activity the key names, or null when it is unknown, used or the random number
        /// does not match.
        /// </summary>
        public static SessionExpiredRestoreActivity Fetch(SessionExpiredRestoreKeyModel key)
        {
            if (key?.I == null)
                return null;

            using (var helper = EntityHelper.Create())
            {
                var activity = helper.FetchEntity<ActivityEntity>(ActivityFields.Label == new SessionExpiredRestoreActivity().Label);
                if (activity == null)
                    return null;

                var entity = helper.FetchEntity<ActivityStreamEntity>(ActivityStreamFields.Id == key.I.Value & ActivityStreamFields.FkActivity == activity.Id);
                if (entity == null || string.IsNullOrEmpty(entity.ObjData))
                    return null;

                var obj = JsonConvert.DeserializeObject<SessionExpiredRestoreActivity>(entity.ObjData);
                obj.SetEntity(entity);
                if (obj.Random != key.R || obj.Progress == 100 || obj.Progress < 0)
                    return null;
                return obj;
            }
        }

        /// <summary>
        /// The signed-in account must be the one of the expired session. Then the session is
        /// restored for it and this activity is closed.
        /// </summary>
        public bool ValidateExpireWithPreviousAndRestoreToSession(CmsRequestContext requestContext, SignInExpiredModel model)
        {
            var account = model?.Validation?.Account;
            if (account?.Id == null || account.Id != FkAccount || requestContext.Session == null)
                return false;

            requestContext.Session.Restore(FkSession, account);

            Progress = 100;
            return Save(requestContext);
        }
    }
}
