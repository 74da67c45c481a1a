using Microsoft.Extensions.Configuration;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// Settings of the CMS with their defaults; a "CmsSettings" section in the configuration
    /// overrides them.
    /// </summary>
    public class CmsSettingsHelper
    {
        public CmsSettingsHelper()
        {
        }

        public CmsSettingsHelper(IConfiguration configuration)
        {
            configuration?.GetSection("CmsSettings").Bind(this);
        }

        public string SessionCookieID { get; set; } = "session";
        public string SessionCookiePrefix { get; set; } = "cms_";

        /// <summary>
        /// Seconds a session stays valid after its last update.
        /// </summary>
        public int? SessionTimeout { get; set; } = 28800;

        /// <summary>
        /// Seconds an expired session can be restored by signing in again.
        /// </summary>
        public int? SessionExpireRestoreTimeout { get; set; } = 28800;
        public bool? SessionAutoRestore { get; set; } = true;

        /// <summary>
        /// Seconds a password-change link stays valid; 0 or less disables the clean-up.
        /// </summary>
        public int PasswordChangeRequestTimeout { get; set; } = 3600;

        public int DefaultAvatarSize { get; set; } = 250;
        public int TemporaryUploadThumbnailSize { get; set; } = 250;

        /// <summary>
        /// When set, nodes are looked up within the request's domain only. Off by default: the full
        /// search-index rebuild does not support it.
        /// </summary>
        public bool ForceDomainNodes { get; set; }

        /// <summary>
        /// Largest request body in bytes; null means 1 GiB.
        /// </summary>
        public long? MaxRequestSize { get; set; } = 1073741824L;

        public bool RssUseTrackedUrl { get; set; }

        /// <summary>
        /// The folder of ImageMagick's programs (/usr/bin); when set and they answer, ImageMagick
        /// converts the images instead of ImageSharp.
        /// </summary>
        public string ImageMagickPath { get; set; }

        /// <summary>
        /// Seconds an ImageMagick program may run.
        /// </summary>
        public int ImageMagickTimeout { get; set; } = 60;
    }
}
