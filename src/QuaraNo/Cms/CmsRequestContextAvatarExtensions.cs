using System.IO;
using System.Linq;
using QuaraNo.Cms.Media;
using QuaraNo.Common.Imaging;

namespace QuaraNo.Cms
{
    public static class CmsRequestContextAvatarExtensions
    {
        /// <summary>
        /// A silhouette, for accounts without an avatar.
        /// </summary>
        public const string DefaultAvatar = "data:image/svg+xml;utf8,<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 32 32'><circle cx='16' cy='12' r='7' fill='%23999'/><path d='M3 31c1-8 7-11 13-11s12 3 13 11z' fill='%23999'/></svg>";

        /// <summary>
        /// The avatar of the signed-in account as an image URL: its file in the private avatar
        /// folder ({account id}.*) as a data URL, else the default avatar.
        /// </summary>
        public static string GetAvatarPath(this CmsRequestContext requestContext)
        {
            var id = requestContext.Account?.Id;
            var folder = requestContext.ApplicationInfo()?.AvatarPrivatePath;
            if (id == null || string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return DefaultAvatar;
            }

            var file = new DirectoryInfo(folder).GetFiles(id + ".*").FirstOrDefault();
            var mediaHelper = requestContext.GetService<MediaHelper>();
            if (file == null || mediaHelper == null)
            {
                return DefaultAvatar;
            }

            var size = requestContext.Settings()?.DefaultAvatarSize ?? 250;

            return mediaHelper.CreateDataUrlThumbnail(file, mediaHelper.MimetypeDetectionHelper.Detect(file), ThumbnailScaling.Crop, size, size) ?? DefaultAvatar;
        }
    }
}
