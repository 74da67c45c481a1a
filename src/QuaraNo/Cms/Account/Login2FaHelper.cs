using System;
using OtpNet;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// Time-based one-time passwords (RFC 6238: 6 digits, 30 s) for one Base32 secret.
    /// </summary>
    public class Login2FaHelper
    {
        public readonly string SecretKey;
        protected readonly Totp Totp;

        public Login2FaHelper(string secretKey)
        {
            SecretKey = secretKey;
            Totp = new Totp(Base32Encoding.ToBytes(secretKey));
        }

        /// <summary>
        /// A new random secret (160 bits) in Base32.
        /// </summary>
        public static string GenerateRandomKey()
        {
            return Base32Encoding.ToString(KeyGeneration.GenerateRandomKey(20));
        }

        public Login2FaKey GetKey(uint? fkAccount)
        {
            return new Login2FaKey { SecretKey = SecretKey, FkAccount = fkAccount };
        }

        /// <summary>
        /// The otpauth:// URI an authenticator app reads from the QR code; the host names the
        /// issuer.
        /// </summary>
        public string OTPUri(string email, string host)
        {
            var issuer = Uri.EscapeDataString(string.IsNullOrEmpty(host) ? "Cms" : host);
            return $"otpauth://totp/{issuer}:{Uri.EscapeDataString(email ?? string.Empty)}?secret={SecretKey}&issuer={issuer}&digits=6&period=30";
        }

        /// <summary>
        /// Seconds the current code stays valid.
        /// </summary>
        public int RemainingTime()
        {
            return Totp.RemainingSeconds();
        }

        /// <summary>
        /// True when the code is the current one (one step of clock drift either way is allowed).
        /// </summary>
        public bool Verification(string code)
        {
            code = code?.Replace(" ", string.Empty);
            if (string.IsNullOrEmpty(code))
                return false;
            return Totp.VerifyTotp(code, out _, VerificationWindow.RfcSpecifiedNetworkDelay);
        }
    }
}
