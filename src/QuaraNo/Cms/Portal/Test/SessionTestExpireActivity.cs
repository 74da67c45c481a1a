using QuaraNo.Cms.Activities;

namespace QuaraNo.Cms.Portal.Test
{
    /// <summary>
    /// The session-expiry test run: which session is backdated, by its timeout in seconds.
    /// Progress and Error come from the activity.
    /// </summary>
    [ActivityLabel("SessionTestExpire")]
    public class SessionTestExpireActivity : ActivityBase<SessionTestExpireActivity>
    {
        public uint? SessionID { get; set; }

        public int? Timeout { get; set; }
    }
}
