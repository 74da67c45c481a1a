/*
 * Keeps offered downloads in memory, keyed by their Key, for Lifetime after creation. Add stores
 * one and sweeps out expired ones. Peek hands one back only while it is still fresh and only to
 * its own session, if it has one. Peek does not remove a valid download, so it can be fetched
 * again until it expires.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace QuaraNo.Cms.Download
{
    /// <summary>
    /// The offered downloads, kept in memory for Lifetime after they were added.
    /// </summary>
    public class DownloadRequestHelper : IDownloadRequestHelper
    {
        public static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);

        /// <summary>
        /// A concurrent dictionary, as Add and Peek may run from parallel requests.
        /// </summary>
        private readonly ConcurrentDictionary<string, iDownloadRequest> requests = new ConcurrentDictionary<string, iDownloadRequest>();

        public virtual iDownloadRequest Add(iDownloadRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // The full sweep runs only on Add; Peek removes just the expired entry it finds.
            RemoveExpired();
            // A request with an existing key replaces the stored one.
            requests[request.Key] = request;
            return request;
        }

        public virtual iDownloadRequest Peek(CmsRequestContext requestContext, string key)
        {
            if (string.IsNullOrEmpty(key) || !requests.TryGetValue(key, out var request))
                return null;

            // Created at 10:00 with a one-hour Lifetime, it is returned until 11:00, then removed
            // and null.
            if (request.Created.Add(Lifetime) < DateTime.Now)
            {
                requests.TryRemove(key, out _);
                return null;
            }

            // A download for another session is refused but not removed, so its own session can
            // still fetch it.
            if (request.SessionKey != null)
            {
                var session = requestContext?.Session;
                if (session == null || !session.HasSession() || session.SessionId.ToString() != request.SessionKey)
                    return null;
            }
            return request;
        }

        protected virtual void RemoveExpired()
        {
            var limit = DateTime.Now - Lifetime;
            // The keys are copied to a list before removal starts.
            foreach (var key in requests.Where(r => r.Value.Created < limit).Select(r => r.Key).ToList())
                requests.TryRemove(key, out _);
        }
    }
}
