/*
 * Carries the recipients, subject and the HTML and plain-text bodies of one mail.
 */
using System.Collections.Generic;

namespace QuaraNo.Common.Mail
{
    public class SmtpMessageModel
    {
        public List<string> To { get; set; } = new List<string>();
        public string Subject { get; set; }
        public string BodyHtml { get; set; }
        public string BodyPlain { get; set; }
    }
}
