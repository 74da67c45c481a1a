/*
 * Sends mail through MailKit. It validates the settings and the recipients, builds a MimeMessage,
 * optionally adds a DKIM signature, then connects, authenticates, sends and disconnects with a
 * fresh SmtpClient for each message. Failures are logged instead of thrown, and the return value
 * tells the outcome: the generated Message-Id on success, null otherwise. The virtual steps can be
 * replaced one by one, but CreateMessage has to finish the message before Sign runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.Utils;

namespace QuaraNo.Common.Mail
{
    /// <summary>
    /// Sends mail over SMTP with MailKit; signs it with DKIM when the settings hold a DKIM domain,
    /// selector and key.
    /// </summary>
    public class MailkitSmtpService : ISmtpService
    {
        /// <summary>
        /// Milliseconds to wait for the server.
        /// </summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>
        /// May be null; every logging call uses ?. so the service also works without a logger.
        /// </summary>
        protected readonly ILogger Logger;

        public MailkitSmtpService(ILogger<MailkitSmtpService> logger)
        {
            Logger = logger;
        }

        public virtual string SendMessage(SmtpSettings smtp, string to, string subject, string html, string plain)
        {
            var message = new SmtpMessageModel() { Subject = subject, BodyHtml = html, BodyPlain = plain };
            message.To.Add(to);
            return SendMessage(smtp, message);
        }

        public virtual string SendMessage(SmtpSettings smtp, SmtpMessageModel message)
        {
            // Returns null without trying when there is no host, no message, or no non-blank
            // recipient; an empty To list counts as having none.
            if (smtp == null || string.IsNullOrWhiteSpace(smtp.Hostname) || message == null || message.To.All(string.IsNullOrWhiteSpace))
            {
                Logger?.LogWarning("Mail not sent: no SMTP host or no recipient");
                return null;
            }

            try
            {
                var mime = CreateMessage(smtp, message);
                // Signing happens after the message is complete and before sending, so the
                // signature covers the final headers and body.
                Sign(smtp, mime);

                using (var client = new SmtpClient())
                {
                    // The timeout is set before Connect so it also limits the connection attempt.
                    client.Timeout = Timeout;
                    // A port of 0 or below falls back to 25.
                    client.Connect(smtp.Hostname, smtp.Port > 0 ? smtp.Port : 25, SocketOptions(smtp));
                    // Logs in only when an account is set; a null password is sent as empty.
                    if (!string.IsNullOrEmpty(smtp.Account))
                        client.Authenticate(smtp.Account, smtp.Password ?? string.Empty);
                    client.Send(mime);
                    client.Disconnect(true);
                }

                Logger?.LogInformation("Mail {MessageId} sent to {To} through {Host}", mime.MessageId, string.Join(", ", message.To), smtp.Hostname);
                return mime.MessageId;
            }
            catch (Exception ex)
            {
                // Every exception is caught here, including a missing from address in
                // CreateMessage or an unparsable recipient, so the caller sees only a null result.
                Logger?.LogError(ex, "Sending mail to {To} through {Host} failed", string.Join(", ", message.To), smtp.Hostname);
                return null;
            }
        }

        protected virtual MimeMessage CreateMessage(SmtpSettings smtp, SmtpMessageModel message)
        {
            // The sender is AddressFrom, otherwise the account when it contains '@'; with neither,
            // the method throws.
            var from = smtp.AddressFrom ?? (smtp.Account != null && smtp.Account.Contains('@') ? smtp.Account : null)
                ?? throw new InvalidOperationException("The SMTP settings have no from address");

            var mime = new MimeMessage();
            mime.From.Add(new MailboxAddress(smtp.AddressFromName ?? string.Empty, from));
            if (!string.IsNullOrWhiteSpace(smtp.AddressReplyTo))
                mime.ReplyTo.Add(new MailboxAddress(smtp.AddressReplyToName ?? string.Empty, smtp.AddressReplyTo));
            // Blank entries are skipped and the rest are trimmed; one address that
            // MailboxAddress.Parse rejects makes the whole send fail.
            foreach (var to in message.To.Where(t => !string.IsNullOrWhiteSpace(t)))
                mime.To.Add(MailboxAddress.Parse(to.Trim()));

            mime.Subject = message.Subject ?? string.Empty;
            mime.Date = DateTimeOffset.Now;
            // The Message-Id domain is the text after the first '@' of the sender. Without an '@',
            // IndexOf gives -1, so the whole sender string is used.
            mime.MessageId = MimeUtils.GenerateMessageId(from.Substring(from.IndexOf('@') + 1));

            // With both bodies set, BodyBuilder produces a multipart/alternative body; a null body
            // is left out.
            var body = new BodyBuilder() { HtmlBody = message.BodyHtml, TextBody = message.BodyPlain };
            mime.Body = body.ToMessageBody();
            return mime;
        }

        protected virtual void Sign(SmtpSettings smtp, MimeMessage mime)
        {
            // Signing needs all three DKIM values; if any of them is blank, the mail goes out
            // unsigned.
            if (string.IsNullOrWhiteSpace(smtp.DkimDomain) || string.IsNullOrWhiteSpace(smtp.DkimSelector) || string.IsNullOrWhiteSpace(smtp.DkimPrivateKey))
                return;

            // The private key is read as trimmed ASCII text from the settings.
            using (var key = new MemoryStream(Encoding.ASCII.GetBytes(smtp.DkimPrivateKey.Trim())))
            {
                var signer = new DkimSigner(key, smtp.DkimDomain.Trim(), smtp.DkimSelector.Trim())
                {
                    HeaderCanonicalizationAlgorithm = DkimCanonicalizationAlgorithm.Relaxed,
                    BodyCanonicalizationAlgorithm = DkimCanonicalizationAlgorithm.Relaxed
                };
                // Fixes the transfer encoding to 7-bit before the hash is taken, so no later
                // re-encoding changes the signed content.
                mime.Prepare(EncodingConstraint.SevenBit);
                // Only these five headers are covered by the signature.
                signer.Sign(mime, new[] { HeaderId.From, HeaderId.To, HeaderId.Subject, HeaderId.Date, HeaderId.MessageId });
            }
        }

        /// <summary>
        /// SSL on: TLS from the start on port 465, STARTTLS on other ports. SSL off: plain.
        /// </summary>
        protected virtual SecureSocketOptions SocketOptions(SmtpSettings smtp)
        {
            // Combined with the default port in SendMessage, Ssl on with port 0 connects to 25
            // using STARTTLS.
            if (!smtp.Ssl)
                return SecureSocketOptions.None;
            return smtp.Port == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls;
        }
    }
}
