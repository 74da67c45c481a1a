/*
 * Stores a password-change request as a JSON-serialized activity-stream entry and checks it when
 * it comes back. CreateActivity saves a new entry holding a random number and the request time.
 * CreateKey encrypts that number together with the stream id into a key. GetActivityByKey decrypts
 * the key, fetches the entry, compares the random numbers, then rejects entries that are marked
 * invalid, already done, or older than the configured timeout. SetProgress marks a request done,
 * and CleanUpDB marks stale open entries invalid with progress -1.
 */
using System;

using Newtonsoft.Json;

using QuaraNo.Cms.Account;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Activities
{
  /// <summary>
  /// Fetch and CleanUpDB find the activity row by label before they look at any stream entry.
  /// </summary>
  [ActivityLabel("RequestPasswordChange")]
  public class RequestPasswordChangeActivity : ActivityBase<RequestPasswordChangeActivity>
  {
    #region Properties

    public uint? FkDomain { get; set; }
    public uint? FkAccount { get; set; }
    public string Email { get; set; }
    /// <summary>
    /// Holds DateTime.Now.Ticks in local time; GetActivityByKey rebuilds a DateTime from it to
    /// measure the request's age.
    /// </summary>
    public long Requested { get; set; }
    /// <summary>
    /// Compared with the key's r, so a key carrying the right stream id but a different number is
    /// rejected.
    /// </summary>
    public int Random { get; set; }
    public string Culture { get; set; }
    public string Redirect { get; set; }
    public bool? SetSession { get; set; }
    public bool? SendRequestToken { get; set; }
    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns null when the activity row is missing, when the stream entry is missing, when
    /// ObjData is empty, or when the entry belongs to another activity. The FkActivity condition
    /// stops an id of a different activity type from loading as this one.
    /// </summary>
    public static RequestPasswordChangeActivity Fetch(CmsRequestContext requestContext, uint id)
    {
      var activitiesService = requestContext.GetService<ICmsActivitiesService>();

      using (var helper = EntityHelper.Create())
      {
        var activity = helper.FetchEntity<ActivityEntity>(ActivityFields.Label == activitiesService.GetActivityLabel<RequestPasswordChangeActivity>());

        if (activity == null || !activity.IsExisting)
          return null;

        var entity = helper.FetchEntity<ActivityStreamEntity>(ActivityStreamFields.Id == id & ActivityStreamFields.FkActivity == activity.Id);

        if (entity != null && entity.IsExisting && !string.IsNullOrEmpty(entity.ObjData))
        {
          var obj = JsonConvert.DeserializeObject<RequestPasswordChangeActivity>(entity.ObjData);

          obj.SetEntity(entity);

          // FkAccount from the JSON takes priority; the entity column only fills it when the JSON
          // had none.
          if (obj.FkAccount == null)
            obj.FkAccount = entity.FkAccount;

          // The account is looked up within requestContext.Domain. If the lookup returns null,
          // Account keeps whatever deserialization gave it.
          if (entity.FkAccount != null)
          {
            var account = requestContext.GetService<CmsAccountHelper>().GetAccountById(helper, requestContext.Domain, entity.FkAccount.Value);

            if (account != null)
              obj.Account = account;
          }

          return obj;
        }
      }

      return null;
    }

    public static RequestPasswordChangeActivity CreateActivity(CmsRequestContext requestContext, iAccountModel account)
    {
      return CreateActivity(requestContext, account, null, null);
    }

    /// <summary>
    /// Returns null when Save fails. Culture records the request's language code, and Random comes
    /// from RandomHelper.
    /// </summary>
    public static RequestPasswordChangeActivity CreateActivity(CmsRequestContext requestContext, iAccountModel account, string redirect, bool? setSession)
    {
      var obj = new RequestPasswordChangeActivity
      {
        FkDomain = requestContext.Domain.Id,
        Email = account.Email,
        Requested = DateTime.Now.Ticks,
        Random = requestContext.GetService<QuaraNo.Common.Encryption.RandomHelper>().Int32(),
        Account = account,
        Culture = requestContext.Culture().LanguageCode().ToString(),
        Redirect = redirect,
        SetSession = setSession,
      };

      if (!obj.Save(requestContext))
        return null;

      return obj;
    }

    /// <summary>
    /// Id.Value throws InvalidOperationException when Id is null, so the activity must have an id
    /// before a key can be made.
    /// </summary>
    public string CreateKey(CmsRequestContext requestContext)
    {
      return requestContext.EncryptedKey().EncryptObject(new RequestKey()
      {
        r = Random,
        s = Id.Value
      });
    }

    /// <summary>
    /// Checks run in this order: missing key, key that won't decrypt, unknown stream entry, random
    /// mismatch, and then the state checks of the third overload. Each failure throws its own
    /// exception.
    /// </summary>
    public static RequestPasswordChangeActivity GetActivityByKey(CmsRequestContext requestContext, string key)
    {
      if (string.IsNullOrEmpty(key))
        throw new MissingRequestKeyException();

      var keyObject = requestContext.EncryptedKey().DecryptObject<RequestKey>(key);

      if (keyObject == null)
        throw new InvalidRequestKeyException();

      var request = Fetch(requestContext, keyObject.s);

      if (request == null)
        throw new FailedRetreivingStreamException();

      // For example, a key built with r = 12345 for stream 7 fails here if stream 7 now holds
      // Random 999.
      if (request.Random != keyObject.r)
        throw new InvalidMatchKeyException();

      return GetActivityByKey(requestContext, request);
    }

    /// <summary>
    /// Goes straight from a stream id and skips the key and random-number checks, applying only the
    /// state and timeout checks.
    /// </summary>
    public static RequestPasswordChangeActivity GetActivityByKey(CmsRequestContext requestContext, uint fkActivity)
    {
      var request = Fetch(requestContext, fkActivity);

      if (request == null)
        throw new FailedRetreivingStreamException();

      return GetActivityByKey(requestContext, request);
    }

    /// <summary>
    /// A negative Progress is what CleanUpDB writes and 100 is what SetProgress writes, so an entry
    /// passes only while it is still open.
    /// </summary>
    public static RequestPasswordChangeActivity GetActivityByKey(CmsRequestContext requestContext, RequestPasswordChangeActivity request)
    {
      if (request.Progress < 0)
        throw new InvalidRequestException();

      if (request.Progress == 100)
        throw new ActivityAlreadyDoneException();

      // For example, with a timeout of 3600, a request made 3601 seconds ago throws
      // RequestTimeoutException.
      if ((DateTime.Now - new DateTime(request.Requested)).TotalSeconds > requestContext.Settings().PasswordChangeRequestTimeout)
        throw new RequestTimeoutException();

      return request;
    }

    /// <summary>
    /// Returns Save's result. After a successful save, GetActivityByKey throws
    /// ActivityAlreadyDoneException for this entry.
    /// </summary>
    public bool SetProgress(CmsRequestContext requestContext)
    {
      base.Progress = 100;

      return Save(requestContext);
    }

    /// <summary>
    /// Uses one direct update. Entries of this activity with Progress 0 or null that were created
    /// more than timeout seconds ago get Progress -1 and a fresh DateModified.
    /// </summary>
    public static void CleanUpDB(CmsRequestContext requestContext)
    {
      using (var helper = EntityHelper.Create())
      {
        var activity = helper.FetchEntity<ActivityEntity>(ActivityFields.Label == new RequestPasswordChangeActivity().Label);

        if (activity != null && activity.IsExisting)
        {
          var entity = new ActivityStreamEntity()
          {
            Progress = -1,
            DateModified = DateTime.Now
          };

          int timeout = requestContext.GetService<CmsSettingsHelper>().PasswordChangeRequestTimeout;

          // A timeout of zero or less turns cleanup off.
          if (timeout <= 0)
            return;

          helper.UpdateDirect(entity, ActivityStreamFields.FkActivity == activity.Id & (ActivityStreamFields.Progress == 0 | ActivityStreamFields.Progress == DBNull.Value) & ActivityStreamFields.DateCreated < DateTime.Now.AddSeconds(-timeout));
        }
      }
    }
    #endregion Methods

    #region Types

    /// <summary>
    /// The pair of values encrypted into the key: r is the activity's random number and s is the
    /// stream entry id.
    /// </summary>
    public class RequestKey
    {
      #region Properties

      public int r { get; set; }
      public uint s { get; set; }
      #endregion Properties
    }

    /// <summary>
    /// Every exception type below maps to 404, except FailedSavingStreamException (500) and
    /// ActivityAlreadyDoneException (403).
    /// </summary>
    public class MissingActivityException : CmsExceptionBase
    {
      public MissingActivityException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class FailedSavingStreamException : CmsExceptionBase
    {
      public FailedSavingStreamException()
            : base(QuaraNo.Common.HttpStatusCodes.Status500InternalServerError)
      {
      }
    }

    public class MissingRequestKeyException : CmsExceptionBase
    {
      public MissingRequestKeyException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class InvalidRequestKeyException : CmsExceptionBase
    {
      public InvalidRequestKeyException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class InvalidRequestException : CmsExceptionBase
    {
      public InvalidRequestException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class FailedRetreivingStreamException : CmsExceptionBase
    {
      public FailedRetreivingStreamException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class MissingStreamDataObjectException : CmsExceptionBase
    {
      public MissingStreamDataObjectException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class InvalidKeyException : CmsExceptionBase
    {
      public InvalidKeyException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class InvalidMatchKeyException : CmsExceptionBase
    {
      public InvalidMatchKeyException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class RequestTimeoutException : CmsExceptionBase
    {
      public RequestTimeoutException()
            : base(QuaraNo.Common.HttpStatusCodes.Status404NotFound)
      {
      }
    }

    public class ActivityAlreadyDoneException : CmsExceptionBase
    {
      public ActivityAlreadyDoneException() : base(QuaraNo.Common.HttpStatusCodes.Status403Forbidden)
      {
      }
    }
    #endregion Types
  }
}
