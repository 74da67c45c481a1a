namespace QuaraNo.Common.Mail
{
    public interface ISmtpService
    {
        /// <summary>
        /// Sends one message; returns its Message-Id, or null when sending failed. The plain body
        /// may be null.
        /// </summary>
        string SendMessage(SmtpSettings smtp, string to, string subject, string html, string plain);

        string SendMessage(SmtpSettings smtp, SmtpMessageModel message);
    }
}
