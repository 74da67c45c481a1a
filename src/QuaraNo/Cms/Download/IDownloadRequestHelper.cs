namespace QuaraNo.Cms.Download
{
    public interface IDownloadRequestHelper
    {
        /// <summary>
        /// Offers the download under its key; returns the same request.
        /// </summary>
        iDownloadRequest Add(iDownloadRequest request);

        /// <summary>
        /// The download with that key, when it has not expired and the request's session may fetch
        /// it; otherwise null. It stays available until it expires.
        /// </summary>
        iDownloadRequest Peek(CmsRequestContext requestContext, string key);
    }
}
