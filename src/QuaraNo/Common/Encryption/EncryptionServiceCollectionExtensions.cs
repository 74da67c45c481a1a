using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Common.Encryption
{
    public static class EncryptionServiceCollectionExtensions
    {
        /// <summary>
        /// Registers Data Protection with its key ring kept in <paramref name="keyDirectory"/>
        /// (created when missing), plus EncryptedKey and RandomHelper as singletons.
        /// </summary>
        public static IServiceCollection AddEncryptedKey(this IServiceCollection services, string keyDirectory)
        {
            var directory = Directory.CreateDirectory(keyDirectory);

            services.AddDataProtection()
                .SetApplicationName("QuaraNo.Cms.Portal")
                .PersistKeysToFileSystem(directory);

            services.AddSingleton<EncryptedKey>();
            services.AddSingleton<RandomHelper>();
            return services;
        }
    }
}
