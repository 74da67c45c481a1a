using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>The password-reset mail, sent through the domain's SMTP profile to a local SMTP server, and its link.</summary>
    [Collection(nameof(PortalCollection))]
    public class MailTests
    {
        private readonly PortalFactory factory;

        public MailTests(PortalFactory factory) => this.factory = factory;

        private static bool Succes(JsonElement e) => e.GetProperty("Succes").GetBoolean();

        [Fact]
        public async Task Reset_mail_link_sets_a_new_password_once()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{port}") { RedirectStandardOutput = true });
            var output = new StringBuilder();
            smtp.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            smtp.BeginOutputReadLine();
            try
            {
                for (var i = 0; i < 50; i++)
                {
                    try { using var probe = new TcpClient("127.0.0.1", port); break; }
                    catch (SocketException) { await Task.Delay(100); }
                }
                var admin = await factory.SignIn();
                var id = await SessionTests.SetupDomain(admin);
                var profile = new { Hostname = "127.0.0.1", Port = port, Ssl = false, AddressFrom = "portal@portal.test", Default = true };
                var saved = await admin.PostJson("/CmsDomain/DomainSmtpSave", new { Id = id, Smtp = new[] { profile } });
                Assert.True(Succes(saved), saved.ToString());

                await SessionTests.NewAccount(factory, "reset@portal.test", "Reset-Password-1");
                var client = factory.NewClient();
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/Login/RequestPassword")).StatusCode);
                var request = await client.PostJson("/Login/RequestPasswordChange", new { Email = "reset@portal.test" });
                Assert.True(Succes(request), request.ToString());

                string mail = "";
                for (var i = 0; i < 50 && !mail.Contains("ChangePassword"); i++)
                {
                    await Task.Delay(100);
                    lock (output) mail = Regex.Replace(output.ToString(), "=\r?\n", "").Replace("=3D", "=").Replace("&amp;", "&");
                }
                var link = Regex.Match(mail, @"https?://[^""\s<]*/Login/ChangePassword[^""\s<]*").Value;
                Assert.True(link.Length > 0, mail);

                var page = await client.GetAsync(new Uri(link).PathAndQuery);
                var html = await page.Content.ReadAsStringAsync();
                Assert.True(page.StatusCode == HttpStatusCode.OK, html);
                var key = JsonDocument.Parse(Regex.Match(html, @"""Key"":(\{[^}]*\})").Groups[1].Value).RootElement;
                var changed = await client.PostJson("/Login/RequestPasswordChangeHandler", new { Key = key, PW1 = "Reset-Password-2", PW2 = "Reset-Password-2" });
                Assert.True(Succes(changed), changed.ToString());
                await factory.SignIn("reset@portal.test", "Reset-Password-2");
                // The link is used up.
                var again = await client.PostAsJsonAsync("/Login/RequestPasswordChangeHandler", new { Key = key, PW1 = "Reset-Password-3", PW2 = "Reset-Password-3" });
                Assert.Equal(HttpStatusCode.Forbidden, again.StatusCode);
            }
            finally
            {
                smtp.Kill();
            }
        }
    }
}
