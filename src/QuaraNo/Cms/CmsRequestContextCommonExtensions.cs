/*
 * Resolves the MimetypeDetectionHelper from the request context's services, so callers need no
 * separate lookup.
 */
using QuaraNo.Common.Mimetypes;

namespace QuaraNo.Cms
{
    public static class CmsRequestContextCommonExtensions
    {
        /// <summary>
        /// The application's mimetype detection helper.
        /// </summary>
        public static MimetypeDetectionHelper MimetypeDetectionHelper(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<MimetypeDetectionHelper>();
        }
    }
}
