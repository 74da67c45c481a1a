using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Common.Mail
{
    /// <summary>
    /// A domain's SMTP profile as the SMTP tab edits it; one row of domain_smtp. Password holds the
    /// stored (encrypted) value when read, a new plain password when saved.
    /// </summary>
    public class SmtpProfile
    {
        [EntityProjector(true)]
        [DomainSmtpField(DomainSmtpFieldIndex.Id)]
        public uint? Id { get; set; }

        [Required]
        [DomainSmtpField(DomainSmtpFieldIndex.Hostname)]
        public string Hostname { get; set; }

        [DomainSmtpField(DomainSmtpFieldIndex.Port)]
        public int? Port { get; set; }

        [Display(Name = "SSL")]
        [DomainSmtpField(DomainSmtpFieldIndex.Ssl)]
        public bool? Ssl { get; set; }

        [DomainSmtpField(DomainSmtpFieldIndex.Account)]
        public string Account { get; set; }

        [DataType(DataType.Password)]
        [DomainSmtpField(DomainSmtpFieldIndex.Password)]
        public string Password { get; set; }

        [Display(Name = "From address")]
        [DomainSmtpField(DomainSmtpFieldIndex.AddressFrom)]
        public string AddressFrom { get; set; }

        [Display(Name = "From name")]
        [DomainSmtpField(DomainSmtpFieldIndex.AddressFromName)]
        public string AddressFromName { get; set; }

        [Display(Name = "Reply-to address")]
        [DomainSmtpField(DomainSmtpFieldIndex.AddressReplyTo)]
        public string AddressReplyTo { get; set; }

        [Display(Name = "Reply-to name")]
        [DomainSmtpField(DomainSmtpFieldIndex.AddressReplyToName)]
        public string AddressReplyToName { get; set; }

        [Display(Name = "DKIM domain")]
        [DomainSmtpField(DomainSmtpFieldIndex.DkimDomain)]
        public string DkimDomain { get; set; }

        [Display(Name = "DKIM selector")]
        [DomainSmtpField(DomainSmtpFieldIndex.DkimSelector)]
        public string DkimSelector { get; set; }

        /// <summary>
        /// PEM private key; stored in the column DkimPrivate.
        /// </summary>
        [Display(Name = "DKIM private key")]
        [DomainSmtpField(DomainSmtpFieldIndex.DkimPrivate)]
        public string DkimPrivateKey { get; set; }

        /// <summary>
        /// The domain's default profile (Domain.FkDefaultSmtp); not a column of its own.
        /// </summary>
        public bool? Default { get; set; }
    }
}
