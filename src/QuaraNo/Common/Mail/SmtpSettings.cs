using Microsoft.Extensions.Configuration;

namespace QuaraNo.Common.Mail
{
    /// <summary>
    /// SMTP settings with a plain password. The registered instance holds the program's own
    /// settings (configuration section "Smtp"), used where a domain has no SMTP profile.
    /// </summary>
    public class SmtpSettings : ISmtpSettings
    {
        public SmtpSettings()
        {
        }

        public SmtpSettings(IConfiguration configuration)
        {
            configuration?.GetSection("Smtp").Bind(this);
        }

        /// <summary>
        /// The settings of a stored profile, with its password already decrypted.
        /// </summary>
        public static SmtpSettings FromProfile(SmtpProfile profile, string password)
        {
            return new SmtpSettings()
            {
                Hostname = profile.Hostname,
                Port = profile.Port.GetValueOrDefault(25),
                Ssl = profile.Ssl.GetValueOrDefault(),
                Account = profile.Account,
                Password = password,
                AddressFrom = profile.AddressFrom,
                AddressFromName = profile.AddressFromName,
                AddressReplyTo = profile.AddressReplyTo,
                AddressReplyToName = profile.AddressReplyToName,
                DkimDomain = profile.DkimDomain,
                DkimSelector = profile.DkimSelector,
                DkimPrivateKey = profile.DkimPrivateKey
            };
        }

        public string Hostname { get; set; }
        public int Port { get; set; } = 25;
        public bool Ssl { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string AddressFrom { get; set; }
        public string AddressFromName { get; set; }
        public string AddressReplyTo { get; set; }
        public string AddressReplyToName { get; set; }
        public string DkimDomain { get; set; }
        public string DkimSelector { get; set; }
        public string DkimPrivateKey { get; set; }
    }
}
