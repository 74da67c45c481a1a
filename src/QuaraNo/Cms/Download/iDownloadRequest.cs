using System;
using System.IO;

namespace QuaraNo.Cms.Download
{
    /// <summary>
    /// A file offered for download under a random key, to the session that created it.
    /// </summary>
    public interface iDownloadRequest
    {
        string Key { get; }
        string Filename { get; }

        /// <summary>
        /// The session that may fetch it; null when any client with the key may.
        /// </summary>
        string SessionKey { get; }

        DateTime Created { get; }

        string ContentType { get; }

        /// <summary>
        /// A new stream over the content, positioned at its start.
        /// </summary>
        Stream OpenStream();
    }
}
