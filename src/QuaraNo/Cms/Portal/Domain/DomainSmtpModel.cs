/*
 * Holds the domain fields that the SMTP tab edits, plus the domain's SMTP profiles. Name,
 * Description and Role are marked Required for validation. The Smtp getter marks the profile whose
 * Id equals FkDefaultSmtp as Default when its Default is still null, so reading the list changes
 * the stored objects. DomainModel builds on this class.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Entities;
using QuaraNo.Common.Mail;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// A domain with its SMTP profiles (the SMTP tab). Default marks the profile the domain
    /// sends with (its FkDefaultSmtp).
    /// </summary>
    public class DomainSmtpModel : IDomainSaveModel
    {
        private List<SmtpProfile> _smtp;

        [EntityProjector(true)]
        [DomainField(DomainFieldIndex.Id)]
        public uint? Id { get; set; }

        [Required]
        [DomainField(DomainFieldIndex.Name)]
        public string Name { get; set; }

        [Required]
        [DomainField(DomainFieldIndex.Description)]
        public string Description { get; set; }

        [Required]
        [DomainField(DomainFieldIndex.Role)]
        public DomainRole? Role { get; set; }

        [DomainField(DomainFieldIndex.FkDefaultSmtp)]
        public uint? FkDefaultSmtp { get; set; }

        /// <summary>
        /// An explicit false on the matching profile is kept, and nothing is marked when
        /// FkDefaultSmtp or the list is null.
        /// </summary>
        [EntityProjector]
        public List<SmtpProfile> Smtp
        {
            get
            {
                if (_smtp != null && FkDefaultSmtp != null)
                {
                    foreach (var smtp in _smtp)
                    {
                        if (smtp.Default == null && smtp.Id == FkDefaultSmtp) smtp.Default = true;
                    }
                }

                return _smtp;
            }
            set => _smtp = value;
        }
    }
}
