using QuaraNo.Cms.Account;

namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// Body of a session-validated call that needs no data of its own.
    /// </summary>
    public class SessionRequestModel
    {
    }

    /// <summary>
    /// The tokens handed out at sign-in and refresh: "rv" goes with every validated request,
    /// "rt" gets new tokens through LoginRefresh.
    /// </summary>
    public class SessionLoginRefreshModel
    {
        public string rv { get; set; }
        public string rt { get; set; }
    }

    /// <summary>
    /// Body of LoginRefresh: the refresh token the client holds.
    /// </summary>
    public class SignInRefreshExpireModel
    {
        public string rt { get; set; }
    }

    /// <summary>
    /// Encrypted into the "sre" key of an expired session: I is the restore activity's id, R its
    /// random number.
    /// </summary>
    public class SessionExpiredRestoreKeyModel
    {
        public uint? I { get; set; }
        public int R { get; set; }
    }

    /// <summary>
    /// Sign-in that restores an expired session, identified by its "sre" key.
    /// </summary>
    public class SignInExpiredModel : SignInModel
    {
        /// <summary>
        /// The restore activity the "sre" key names, or null when the key is invalid or used.
        /// </summary>
        public SessionExpiredRestoreActivity Restore(CmsRequestContext requestContext)
        {
            if (string.IsNullOrEmpty(sre))
                return null;

            var key = requestContext.TryDecrypt<SessionExpiredRestoreKeyModel>(sre);
            return key == null ? null : SessionExpiredRestoreActivity.Fetch(key);
        }
    }
}
