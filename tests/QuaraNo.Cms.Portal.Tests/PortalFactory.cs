/*
 * Runs the portal in-process for the tests on a database that the constructor drops and recreates.
 * The host is built through Program's own builder, with the connection string replaced through
 * in-memory configuration. Admin posts the setup form once and keeps that client, behind a
 * semaphore, because every test class in the collection shares this one instance. SignIn and
 * PostJson build on it, and every JSON reply is checked to be JSON before it is parsed.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using MySqlConnector;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>
    /// The portal started through its own Program on the test database, which is emptied first.
    /// Setup runs once, through the setup form's action, and leaves the administrator signed in.
    /// </summary>
    public class PortalFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// The database name can be set through PORTAL_TEST_DATABASE; otherwise the default name is
        /// used.
        /// </summary>
        public static readonly string Database = Environment.GetEnvironmentVariable("PORTAL_TEST_DATABASE") ?? "quarano_portal_test";
        public static readonly string ConnectionString = "Server=127.0.0.1;Port=3306;Database=" + Database + ";User ID=quarano;Password=quarano;";
        public const string AdminEmail = "admin@portal.test";
        public const string AdminPassword = "Setup-Password-1";

        private readonly SemaphoreSlim setupLock = new(1, 1);
        private HttpClient admin;

        public PortalFactory()
        {
            // Connects with no database selected, since the target may not exist yet; both the
            // drop and the create run in one command.
            using var connection = new MySqlConnection(new MySqlConnectionStringBuilder(ConnectionString) { Database = "" }.ConnectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = $"DROP DATABASE IF EXISTS `{Database}`; CREATE DATABASE `{Database}`;";
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Uses Program's own builder, so the tests run the same host setup as the portal.
        /// </summary>
        protected override IWebHostBuilder CreateWebHostBuilder() => Program.CreateWebHostBuilder(Array.Empty<string>());

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // Points the portal's data layer at the test database.
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(
                new Dictionary<string, string> { ["EntityProvider:ConnectionString"] = ConnectionString }));
        }

        /// <summary>
        /// Redirects are not followed, so tests see redirect responses themselves.
        /// </summary>
        public HttpClient NewClient() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        /// <summary>A client whose session belongs to the administrator that setup created.</summary>
        public async Task<HttpClient> Admin()
        {
            // Serializes concurrent first calls, so setup runs only once; an async semaphore is
            // used because the body awaits.
            await setupLock.WaitAsync();
            try
            {
                if (admin == null)
                {
                    var client = NewClient();
                    // The setup page must answer 200 before its action is posted.
                    Assert.Equal(200, (int)(await client.GetAsync("/CmsSetup")).StatusCode);
                    var setup = await client.PostJson("/CmsSetup/SaveSetup", new
                    {
                        SiteName = "Test site",
                        Domainname = "localhost",
                        AccountName = "Admin",
                        Email = AdminEmail,
                        Password = AdminPassword
                    });
                    // "Succes" is the property name as the portal returns it; the full reply is
                    // the failure message.
                    Assert.True(setup.GetProperty("Succes").GetBoolean(), setup.ToString());
                    admin = client;
                }
                return admin;
            }
            finally
            {
                setupLock.Release();
            }
        }

        /// <summary>Signs a new client in; returns it with the rv token it must send.</summary>
        public async Task<HttpClient> SignIn(string email = AdminEmail, string password = AdminPassword)
        {
            await Admin();
            var client = NewClient();
            // The login page is loaded first, as with setup, before the credentials are posted.
            await client.GetAsync("/Login/Login");
            var response = await client.PostJson("/Login/SignInAccount", new { Email = email, Password = password });
            Assert.True(response.GetProperty("Succes").GetBoolean(), response.ToString());
            // The rv token from the reply's Data goes on every later request as
            // X-Request-Validator.
            client.DefaultRequestHeaders.Add("X-Request-Validator", response.GetProperty("Data").GetProperty("rv").GetString());
            return client;
        }
    }

    public static class HttpClientJsonExtensions
    {
        /// <summary>Posts a JSON body, as the portal's scripts do, and reads the JSON answer.</summary>
        public static async Task<JsonElement> PostJson(this HttpClient client, string url, object body)
        {
            var response = await client.PostAsJsonAsync(url, body);
            var text = await response.Content.ReadAsStringAsync();
            // Checks that the body looks like JSON before parsing, so a failure shows the URL,
            // status and body instead of a parse exception.
            Assert.True(text.StartsWith("{") || text.StartsWith("["), $"{url}: {(int)response.StatusCode} {text}");
            return JsonDocument.Parse(text).RootElement;
        }
    }

    /// <summary>
    /// Every class in this collection shares one PortalFactory, and xUnit runs their tests one
    /// after another.
    /// </summary>
    [CollectionDefinition(nameof(PortalCollection))]
    public class PortalCollection : ICollectionFixture<PortalFactory>
    {
    }
}
