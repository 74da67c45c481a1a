/*
 * Checks candidate passwords against the length rules and turns them into self-describing PBKDF2
 * strings for later checks. HashPassword writes the round count, salt and hash into one
 * '$'-separated string. VerifyPassword splits that string and recomputes with the stored round
 * count and hash length, so a hash made with other settings still verifies. The validation
 * attribute applies the same length rules in data-annotation validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// Password rules and hashing: PBKDF2 (SHA-256, 100,000 rounds, 16-byte salt), stored as
    /// "pbkdf2$rounds$salt$hash" in Base64.
    /// </summary>
    public class AccountPasswordHelper
    {
        /// <summary>
        /// Lengths count the UTF-16 characters of the string as given, spaces included. A password
        /// of only whitespace is rejected as Empty before these limits apply.
        /// </summary>
        public const int MinimumLength = 8;
        public const int MaximumLength = 256;
        /// <summary>
        /// Used for new hashes only; verification uses the count stored in each hash.
        /// </summary>
        protected const int Iterations = 100000;

        /// <summary>
        /// The checks run in order, so the first failing rule decides. For example, null, "" or "
        /// " give Empty, "abc" gives TooShort, and 300 characters give TooLong.
        /// </summary>
        public virtual PasswordValidation ValidatePasswordRequirements(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
                return PasswordValidation.Empty;
            if (password.Length < MinimumLength)
                return PasswordValidation.TooShort;
            if (password.Length > MaximumLength)
                return PasswordValidation.TooLong;
            return PasswordValidation.Ok;
        }

        public virtual string HashPassword(string password)
        {
            // A fresh random salt per call means hashing the same password twice gives different
            // strings, and both still verify.
            var salt = RandomNumberGenerator.GetBytes(16);
            // Gives 32 bytes of output, which Base64 writes as 44 characters.
            var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
            return $"pbkdf2${Iterations}${Convert.ToBase64String(salt)}${Convert.ToBase64String(hash)}";
        }

        public virtual bool VerifyPassword(string password, string storedHash)
        {
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(storedHash))
                return false;

            var parts = storedHash.Split('$');
            // Standard Base64 never contains '$', so a well-formed string splits into exactly four
            // parts. Any other shape, or a different prefix, is rejected before any hashing.
            if (parts.Length != 4 || parts[0] != "pbkdf2" || !int.TryParse(parts[1], out var iterations))
                return false;

            try
            {
                var salt = Convert.FromBase64String(parts[2]);
                var expected = Convert.FromBase64String(parts[3]);
                // Derives as many bytes as the stored hash holds, so both arrays given to the
                // comparison have the same length.
                var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, expected.Length);
                // The comparison takes the same time wherever the bytes differ.
                return CryptographicOperations.FixedTimeEquals(hash, expected);
            }
            catch (FormatException)
            {
                // Malformed Base64 in the salt or hash part counts as a failed check, not an
                // error.
                return false;
            }
        }
    }

    public enum PasswordValidation
    {
        Ok,
        Empty,
        TooShort,
        TooLong,
    }

    /// <summary>
    /// The value must meet the password rules of AccountPasswordHelper.
    /// </summary>
    public class ValidatePasswordLengthAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // `value as string` turns a non-string value into null, which reports Empty and so
            // fails. A set ErrorMessage replaces the default text.
            var result = new AccountPasswordHelper().ValidatePasswordRequirements(value as string);
            return result == PasswordValidation.Ok
                ? ValidationResult.Success
                : new ValidationResult(ErrorMessage ?? $"The password needs {AccountPasswordHelper.MinimumLength} to {AccountPasswordHelper.MaximumLength} characters.");
        }
    }
}
