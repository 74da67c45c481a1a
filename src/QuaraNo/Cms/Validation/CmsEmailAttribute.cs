/*
 * Validates an e-mail field by parsing it with MailAddress and then checking the host; a
 * non-string value counts as empty and passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Mail;

namespace QuaraNo.Cms.Validation
{
    /// <summary>
    /// An e-mail address with a domain that has a dot (user@example.org); empty passes (use
    /// Required for that).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class CmsEmailAttribute : ValidationAttribute
    {
        public CmsEmailAttribute()
            : base("Invalid e-mail address")
        {
        }

        public override bool IsValid(object value)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            if (!MailAddress.TryCreate(text.Trim(), out var address) || address.Address != text.Trim())
            {
                return false;
            }

            var host = address.Host;

            // "user@localhost" and "user@.org" both fail here.
            return host.Contains('.') && !host.StartsWith('.') && !host.EndsWith('.');
        }
    }
}
