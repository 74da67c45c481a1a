using QuaraNo.Common.Encryption;

namespace QuaraNo.Cms
{
    public static class CmsRequestContextEncryptionExtensions
    {
        /// <summary>
        /// The application's EncryptedKey helper (encrypted link keys, stored secrets).
        /// </summary>
        public static EncryptedKey EncryptedKey(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<EncryptedKey>() ?? throw new InvalidOperationException("EncryptedKey is not registered (AddEncryptedKey)");
        }

        /// <summary>
        /// The object held by an EncryptObject string, or null when the string is missing or not
        /// valid.
        /// </summary>
        public static T TryDecrypt<T>(this CmsRequestContext requestContext, string value)
        {
            return requestContext.EncryptedKey().DecryptObject<T>(value);
        }

        /// <summary>
        /// The application's random number helper.
        /// </summary>
        public static RandomHelper Random(this CmsRequestContext requestContext)
        {
            return requestContext.GetService<RandomHelper>() ?? new RandomHelper();
        }
    }
}
