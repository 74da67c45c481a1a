/*
 * Read-only contract for the values needed to send mail: the SMTP host, port and SSL switch, the
 * login, the sender and reply-to addresses with their display names, and the DKIM signing data.
 */
namespace QuaraNo.Common.Mail
{
    /// <summary>
    /// Where and as whom mail is sent.
    /// </summary>
    public interface ISmtpSettings
    {
        string Hostname { get; }
        int Port { get; }
        bool Ssl { get; }
        string Account { get; }
        string Password { get; }
        string AddressFrom { get; }
        string AddressFromName { get; }
        string AddressReplyTo { get; }
        string AddressReplyToName { get; }
        string DkimDomain { get; }
        string DkimSelector { get; }
        string DkimPrivateKey { get; }
    }
}
