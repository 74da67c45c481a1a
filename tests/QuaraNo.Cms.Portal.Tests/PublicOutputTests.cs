/*
 * Drives the portal through its HTTP pipeline to check the public outputs and the remaining
 * endpoints. Each test first makes sure the setup exists with factory.Admin, then writes rows
 * straight into MySQL through Sql, and calls Changed to rebuild the cached site structure and
 * domains so the application sees those rows. The result is then read through an anonymous client,
 * a signed-in admin client or a service resolved from the factory. Tests that change a domain
 * setting put it back in a finally block, because every test in the collection shares one factory
 * and one database. Conditional GETs are checked by replaying the returned ETag in If-None-Match
 * and expecting 304.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.EndPoints;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Common.Rss;
using QuaraNo.Orm.Entities;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>
    /// The public outputs (feed, icon, OpenSearch, service worker, cookie choices) and the remaining
    /// endpoints (site description, About, API, download, media cache maintenance).
    /// </summary>
    [Collection(nameof(PortalCollection))]
    public class PublicOutputTests
    {
        /// <summary>
        /// Shared through the PortalCollection fixture, so its services, caches and database
        /// persist across every test in the collection, not only in this class.
        /// </summary>
        private readonly PortalFactory factory;

        public PublicOutputTests(PortalFactory factory) => this.factory = factory;

        private static object Sql(string sql, params (string, object)[] values)
        {
            // A fresh connection per call means each statement commits on its own and is visible
            // to the application's connections as soon as this returns.
            using var connection = new MySqlConnection(PortalFactory.ConnectionString);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value);
            return command.ExecuteScalar();
        }

        /// <summary>Rows written here may share the second of the cached stamps: rebuild the caches.</summary>
        private void Changed()
        {
            // Both rebuilds are needed: the tests write node rows, which the site structure
            // caches, and domain rows, which the domain collection caches.
            factory.Services.GetRequiredService<SiteStructureHelper>().ForceUpdate();
            factory.Services.GetRequiredService<EntityCollectionCache<DomainEntity>>().ForceUpdate();
        }

        /// <summary>
        /// The lowest domain id is the setup domain; every domain setting below is written to that
        /// row.
        /// </summary>
        private static uint DomainId() => Convert.ToUInt32(Sql("SELECT id FROM domain ORDER BY id LIMIT 1"));

        /// <summary>
        /// The feed has to list the new article, answer 304 to its own ETag, and write its cache
        /// file again once that file is stale.
        /// </summary>
        [Fact]
        public async Task Rss_lists_the_syndicated_list_articles_with_etag()
        {
            await factory.Admin();
            var parent = Sql("SELECT pk_id FROM node WHERE url = 'hello-world'");
            // Adds a list node under the hello-world page and returns its id; the node_list row
            // with rss_allow_syndicate = 1 is what makes the list's articles count for the feed.
            var list = Convert.ToUInt32(Sql("INSERT INTO node (pk_id, prio, content_type, state, title, url, date_created, date_modified) " +
                "VALUES (@p, 9, 4, 1, 'News', 'rss-news', NOW(), NOW()); SELECT LAST_INSERT_ID();", ("@p", parent)));
            Sql("INSERT INTO node_list (fk_node, rss_allow_syndicate, date_created, date_modified) VALUES (@l, 1, NOW(), NOW())", ("@l", list));
            // One child article of the list, with a date_article an hour before now; its title and
            // body are what the feed output is checked for.
            Sql("INSERT INTO node (pk_id, prio, content_type, state, title, article, url, date_article, date_created, date_modified) " +
                "VALUES (@l, 1, 3, 1, 'Feed item one', 'Body one', 'feed-one', NOW() - INTERVAL 1 HOUR, NOW(), NOW())", ("@l", list));
            Changed();

            var client = factory.NewClient();
            var response = await client.GetAsync("/CmsHome/RSS");
            var xml = await response.Content.ReadAsStringAsync();
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Contains("<rss version=\"2.0\">", xml);
            Assert.Contains("<title>Feed item one</title>", xml);
            Assert.Contains("Body one", xml);

            // The ETag is also the file name of the cached feed under rss in the public cache
            // path, so it is read here before the conditional request and reused below.
            var etag = response.Headers.GetValues("ETag").Single();
            var again = new HttpRequestMessage(HttpMethod.Get, "/CmsHome/RSS");
            again.Headers.TryAddWithoutValidation("If-None-Match", etag);
            Assert.Equal(304, (int)(await client.SendAsync(again)).StatusCode);

            // A feed file more than a day old, found after the cache was emptied, is written again.
            var file = new FileInfo(Path.Combine(factory.Services.GetRequiredService<CmsApplicationInfo>().PublicCachePath, "rss", etag));
            // Two days back puts the file well past the one-day age, whatever the time of day the
            // test runs.
            File.SetLastWriteTime(file.FullName, DateTime.Now.AddDays(-2));
            ((CmsRssFeedService)factory.Services.GetRequiredService<ICmsRssFeedService>()).ForceUpdate();
            // ForceUpdate has emptied the service's cache, so this request finds only the stale
            // file on disk and must write the feed again.
            Assert.Equal(200, (int)(await client.GetAsync("/CmsHome/RSS")).StatusCode);
            file.Refresh();
            // The write time must fall within the last minute; the ISO timestamp is the failure
            // message, so a failure shows how old the file still was.
            Assert.True(file.LastWriteTime > DateTime.Now.AddMinutes(-1), file.LastWriteTime.ToString("O"));

            // The test actions need a signed-in admin: one renders the whole feed, the other
            // renders the list by its node id, and both must contain the article.
            var admin = await factory.SignIn();
            Assert.Contains("Feed item one", await admin.GetStringAsync("/CmsTest/TestRss"));
            Assert.Contains("Feed item one", await admin.GetStringAsync($"/CmsTest/TestArticleNews?id={list}"));
        }

        /// <summary>
        /// Writes one domain column of the setup domain and stamps date_modified so the domain
        /// cache sees the row as changed. The column name goes into the SQL text and the value goes
        /// in as a parameter; the finally blocks pass null to undo a setting.
        /// </summary>
        private static void DomainSetting(string column, object value) =>
            Sql($"UPDATE domain SET {column} = @v, date_modified = NOW() WHERE id = @d", ("@v", value), ("@d", DomainId()));

        // A domain that blocks incompatible browsers sends Internet Explorer to the Incompatible page.
        [Fact]
        public async Task Incompatible_browsers_are_blocked_where_the_domain_says_so()
        {
            await factory.Admin();
            // Each probe asks factory.NewClient for its own client and sends only the given
            // User-Agent to the home page.
            async Task<int> Start(string userAgent)
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "/");
                request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
                return (int)(await factory.NewClient().SendAsync(request)).StatusCode;
            }
            const string ie = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
            // Before the setting is on, even the old MSIE agent gets the page.
            Assert.Equal(200, await Start(ie));
            DomainSetting("block_incompatible", true);
            Changed();
            try
            {
                // Once blocking is on, the old agent gets 406, while a current browser agent still
                // gets 200.
                Assert.Equal(406, await Start(ie));
                Assert.Equal(200, await Start("Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/140.0 Safari/537.36"));
            }
            finally
            {
                // Reset in finally so that a failed assertion does not leave the shared domain
                // blocking agents in other tests.
                DomainSetting("block_incompatible", null);
                Changed();
            }
        }

        // /sitemap.xml of a domain that enables it lists its pages (category, dynamic and file-system
        // nodes), a new one once it is saved.
        [Fact]
        public async Task Sitemap_is_served_where_the_domain_enables_it()
        {
            await factory.Admin();
            var client = factory.NewClient();
            // Without enable_sitemap the path answers 404.
            Assert.Equal(404, (int)(await client.GetAsync("/sitemap.xml")).StatusCode);
            DomainSetting("enable_sitemap", true);
            Changed();
            try
            {
                var response = await client.GetAsync("/sitemap.xml");
                Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
                var xml = await response.Content.ReadAsStringAsync();
                Assert.Contains("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">", xml);
                // The node added below must be absent at first, so the later check proves that the
                // cached sitemap was dropped.
                Assert.DoesNotContain("/sitemap-node</loc>", xml);

                // The sitemap's cache is dropped by the node's later stamp.
                await Task.Delay(1100);
                // The wait of over a second before this insert gives the node a date_modified in a
                // later second than the sitemap's cached stamp. Stamps are compared by the second,
                // so without the wait the new node could go unnoticed.
                Sql("INSERT INTO node (pk_id, prio, content_type, state, title, url, date_created, date_modified) " +
                    "SELECT pk_id, 7, 21, 1, 'Mapped', 'sitemap-node', NOW(), NOW() FROM node WHERE url = 'hello-world'");
                // Only the site structure is rebuilt; the sitemap is not forced, so it has to
                // notice the newer stamp by itself.
                factory.Services.GetRequiredService<SiteStructureHelper>().ForceUpdate();
                Assert.Contains("/sitemap-node</loc>", await client.GetStringAsync("/sitemap.xml"));
            }
            finally
            {
                DomainSetting("enable_sitemap", null);
                Changed();
            }
        }

        [Fact]
        public async Task Favicon_is_served()
        {
            await factory.Admin();
            // An anonymous client gets a non-empty body typed image/x-icon.
            var response = await factory.NewClient().GetAsync("/favicon.ico");
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("image/x-icon", response.Content.Headers.ContentType.MediaType);
            Assert.NotEmpty(await response.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task OpenSearch_describes_the_site_owner_search()
        {
            await factory.Admin();
            // site_owner_json carries a company name with an ampersand and a search action with a
            // ~ path. The output must escape the ampersand as &amp; in ShortName and turn the path
            // into a URL ending in /search?q={searchTerms}, with the placeholder left as it is.
            Sql("UPDATE domain SET site_owner_json = @j, date_modified = NOW() WHERE id = @d",
                ("@j", "{\"CompanyName\":\"Acme & Co\",\"SearchAction\":\"~/search?q={searchTerms}\"}"), ("@d", DomainId()));
            Changed();
            var xml = await factory.NewClient().GetStringAsync("/opensearch.xml");
            Assert.Contains("<ShortName>Acme &amp; Co</ShortName>", xml);
            Assert.Contains("/search?q={searchTerms}\"", xml);
        }

        [Fact]
        public async Task ServiceWorker_script_renders_the_domain_settings()
        {
            var admin = await factory.SignIn();
            // Saved through the admin editor action, not by SQL; the script is then read with no
            // Changed call and must already reflect the save.
            var saved = await admin.PostJson("/CmsDomain/DomainServiceWorkerSave",
                new { FkDomain = DomainId(), Init = 0, AllowCache = true, PathsToCache = new[] { "/Asset" } });
            Assert.True(saved.GetProperty("Succes").GetBoolean(), saved.ToString());

            var client = factory.NewClient();
            var response = await client.GetAsync("/serviceworker.js");
            Assert.Contains("self.swSettings = ", await response.Content.ReadAsStringAsync());
            // The rendered settings JSON must carry the saved path list under pathsToCache.
            Assert.Contains("\"pathsToCache\":[\"/Asset\"]", await response.Content.ReadAsStringAsync());

            var again = new HttpRequestMessage(HttpMethod.Get, "/serviceworker.js");
            // The script is served with an ETag like the feed, so replaying that ETag gives 304.
            again.Headers.TryAddWithoutValidation("If-None-Match", response.Headers.GetValues("ETag").Single());
            Assert.Equal(304, (int)(await client.SendAsync(again)).StatusCode);
        }

        [Fact]
        public async Task Cookie_choices_are_kept_in_the_session()
        {
            await factory.Admin();
            var client = factory.NewClient();
            // The choices live in this client's session, so the same client has to read them back;
            // after choosing all of them, analytics is on.
            var all = await client.PostJson("/CmsCookies/SetCookiePrefsAll", new { });
            Assert.True(all.GetProperty("Data").GetProperty("AllowAnalytics").GetBoolean(), all.ToString());
            var read = await client.PostJson("/CmsCookies/GetCookiePrefs", new { });
            Assert.True(read.GetProperty("Data").GetProperty("Set").GetBoolean(), read.ToString());
            Assert.True(read.GetProperty("Data").GetProperty("AllowSocialMedia").GetBoolean());

            // All choices are cleared first; then the home controller's SetCookiePrefs sets only
            // analytics, so social media must read false.
            await client.PostJson("/CmsCookies/SetCookiePrefsNone", new { });
            var prefs = await client.PostJson("/CmsHome/SetCookiePrefs", new { Set = true, AllowAnalytics = true });
            Assert.True(prefs.GetProperty("Succes").GetBoolean());
            read = await client.PostJson("/CmsCookies/GetCookiePrefs", new { });
            Assert.True(read.GetProperty("Data").GetProperty("AllowAnalytics").GetBoolean(), read.ToString());
            Assert.False(read.GetProperty("Data").GetProperty("AllowSocialMedia").GetBoolean());
        }

        [Fact]
        public async Task Site_description_holds_the_site_structure()
        {
            await factory.Admin();
            // Only category, dynamic and file-system nodes are described.
            Sql("INSERT INTO node (pk_id, prio, content_type, state, title, url, date_created, date_modified) " +
                "SELECT pk_id, 8, 21, 1, 'Described', 'described-node', NOW(), NOW() FROM node WHERE url = 'hello-world'");
            Changed();
            // Describe needs the scoped CmsRequestContext and an IUrlHelper, so both come from one
            // scope made here, outside any HTTP request.
            using var scope = factory.Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<CmsRequestContext>();
            var description = scope.ServiceProvider.GetRequiredService<ICmsEndpointHelper>()
                .Describe(context, scope.ServiceProvider.GetRequiredService<IUrlHelper>());
            // The inserted node must appear with a URL ending in its slug and with its node id
            // set.
            Assert.Contains(description.Urls, u => u.Url != null && u.Url.EndsWith("/described-node") && u.FkNode != null);
        }

        [Fact]
        public async Task About_and_the_api_answer()
        {
            var admin = await factory.SignIn();
            // The About JSON names the application, and the About page shows the same name.
            var about = JsonDocument.Parse(await admin.GetStringAsync("/api/cms/about")).RootElement;
            Assert.Equal("QuaraNo.Cms.Portal", about.GetProperty("Application").GetProperty("ApplicationName").GetString());
            Assert.Contains("QuaraNo.Cms.Portal", await admin.GetStringAsync("/Cms/About"));

            var structure = JsonDocument.Parse(await admin.GetStringAsync("/api/cms/nodes/Structure")).RootElement;
            // Only a lower bound is checked, since other tests add nodes to the shared database.
            Assert.True(structure.GetProperty("Data").GetProperty("Count").GetInt32() >= 2, structure.ToString());
            var count = JsonDocument.Parse(await admin.GetStringAsync("/api/cms/nodes/Structure/Count")).RootElement;
            Assert.True(count.GetProperty("Data").GetInt32() >= 2);
            var portal = JsonDocument.Parse(await admin.GetStringAsync("/api/cms/portalnodes/Overview")).RootElement;
            Assert.NotEqual(0, portal.GetProperty("Data").GetProperty("NavigationNodes").GetArrayLength());

            // Without signing in, the about API must not answer 200.
            Assert.NotEqual(200, (int)(await factory.NewClient().GetAsync("/api/cms/about")).StatusCode);
        }

        [Fact]
        public async Task Download_test_delivers_the_stream()
        {
            await factory.Admin();
            // The download test actions exist only in the Debug (Development) profile.
            using var debug = factory.WithWebHostBuilder(b => b.UseEnvironment("Development"));
            // Redirects are not followed, so the Redirect URL from the JSON answer is fetched
            // separately and must return exactly Hello world.
            var client = debug.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            var start = await client.PostJson("/CmsTest/DownloadFileTest", new { });
            var response = await client.GetAsync(start.GetProperty("Redirect").GetString());
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Equal("Hello world", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Media_file_cache_maintenance_reports()
        {
            var admin = await factory.SignIn();
            var result = JsonDocument.Parse(await admin.GetStringAsync("/CmsTest/MediaHelperFileCacheMaintenance")).RootElement;
            // The maintenance run reports a cache path ending in media and no failed files.
            Assert.EndsWith("media", result.GetProperty("CachePath").GetString());
            Assert.Equal(0, result.GetProperty("Failed").GetInt32());
        }
    }
}
