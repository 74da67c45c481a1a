/*
 * Holds what every offered download shares: a random lookup key, the session it belongs to if any,
 * a file name and a creation time. Subclasses supply the content stream and may override the
 * content type. The two protected constructors choose whether the download is bound to a session.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Download
{
    public abstract class DownloadRequestBase : iDownloadRequest
    {
        protected DownloadRequestBase(CmsEntitySession session, string filename)
            : this(session != null && session.HasSession() ? session.SessionId.ToString() : null, filename)
        {
        }

        protected DownloadRequestBase(NoSessionContainer noSession, string filename)
            : this((string)null, filename)
        {
        }

        private DownloadRequestBase(string sessionKey, string filename)
        {
            // 16 random bytes give a 32-character lowercase hex key.
            Key = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            SessionKey = sessionKey;
            Filename = filename;
            // Local time, as DownloadRequestHelper compares against DateTime.Now.
            Created = DateTime.Now;
        }

        public string Key { get; }
        public string Filename { get; }
        public string SessionKey { get; }
        public DateTime Created { get; }

        public virtual string ContentType => "application/octet-stream";

        public abstract Stream OpenStream();
    }
}
