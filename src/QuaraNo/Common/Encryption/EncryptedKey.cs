using System.Security.Cryptography;
using Microsoft.AspNetCore.DataProtection;
using Newtonsoft.Json;

namespace QuaraNo.Common.Encryption
{
    /// <summary>
    /// Turns small objects into URL-safe, tamper-proof encrypted strings and back (keys in mail
    /// links, restore keys) and encrypts stored secrets. Built on ASP.NET Core Data Protection;
    /// the key ring must be persisted (see AddEncryptedKey) so strings survive a restart.
    /// </summary>
    public class EncryptedKey
    {
        public const string Purpose = "QuaraNo.EncryptedKey";

        private readonly IDataProtector _protector;

        public EncryptedKey(IDataProtectionProvider provider)
        {
            _protector = provider.CreateProtector(Purpose);
        }

        /// <summary>
        /// The object as JSON, encrypted and base64url-encoded; null for null.
        /// </summary>
        public virtual string EncryptObject(object value)
        {
            if (value == null) return null;

            var json = JsonConvert.SerializeObject(value);
            return _protector.Protect(json);
        }

        /// <summary>
        /// The object back from a string made by EncryptObject (or Get); null when the string is
        /// empty, altered, made with another key or does not hold a T.
        /// </summary>
        public virtual T DecryptObject<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return default;

            try
            {
                var json = _protector.Unprotect(value.Trim());
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// The encrypted form of a secret (e.g. an SMTP password) for storage; read it back with
        /// DecryptObject&lt;string&gt;.
        /// </summary>
        public virtual string Get(string value)
        {
            return EncryptObject(value);
        }
    }
}
