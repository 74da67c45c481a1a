/*
 * Form model for a test email, with a required recipient address and an optional SMTP profile key.
 */
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Validation;

namespace QuaraNo.Cms.Portal.Common.Test
{
    public class TestSendEmailModel
    {
        [Required, CmsEmail]
        public string Email { get; set; }
        public uint? FkSmtpProfile { get; set; }
    }
}
