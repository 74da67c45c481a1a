/*
 * Drives the portal's background jobs through the shared running instance from PortalFactory. They
 * are the log and activity overviews, the task monitor, cache clearing, the scheduler and its
 * maintenance run, the node index and its rebuild, callbacks answered as JSON or as server-sent
 * events, the session-expiry activity, and mail through a local SMTP server. Most tests sign in,
 * post JSON to a controller action and read the Succes flag and the Data of the answer. Work that
 * runs in the background is polled until a deadline and then asserted once more after the loop, so
 * a timeout reports the last state seen. Some tests take services such as the scheduler, mutation
 * tracker or settings from the container to drive them directly.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Common.Maintenance;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Portal.Common.Activities;
using QuaraNo.Cms.Portal.Nodes;
using QuaraNo.Cms.Threading;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Orm.Entities;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests.Infra
{
    /// <summary>
    /// The log, activity, task, scheduler, maintenance, index, callback/SSE, download and mail jobs
    /// through the running portal.
    /// </summary>
    [Collection(nameof(PortalCollection))]
    public class InfraJobsTests
    {
        private readonly PortalFactory factory;

        public InfraJobsTests(PortalFactory factory) => this.factory = factory;

        /// <summary>
        /// Answers wrap their payload in a Data property next to the Succes flag.
        /// </summary>
        private static JsonElement Data(JsonElement response) => response.GetProperty("Data");

        /// <summary>
        /// Binding to port 0 lets the system choose a free loopback port; the listener is stopped
        /// at once so the SMTP server can bind that number.
        /// </summary>
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task LogAndActivityPagesListTheirRows()
        {
            var client = await factory.SignIn();

            var log = await client.PostJson("/CmsLogging/LogOverview", new { Page = 0, PageSize = 50 });
            Assert.True(log.GetProperty("Succes").GetBoolean(), log.ToString());
            // The test expects the sign-in done above to have written a log row with category
            // SignIn within the first 50 rows.
            Assert.Contains(Data(log).EnumerateArray(), r => r.GetProperty("Category").GetString() == "SignIn");

            var filtered = await client.PostJson("/CmsLogging/LogOverview", new { Page = 0, PageSize = 50, Filter = new { Level = 3 } });
            // The filter is checked by absence: no row with a level other than 3 may come back.
            Assert.DoesNotContain(Data(filtered).EnumerateArray(), r => r.GetProperty("Level").GetInt32() != 3);

            var activities = await client.PostJson("/CmsLogging/ActivityOverview", new { Page = 0, PageSize = 50 });
            // The CmsSetup activity has to be listed at progress 100, meaning setup finished
            // before the tests ran.
            Assert.Contains(Data(activities).EnumerateArray(), r => r.GetProperty("Label").GetString() == "CmsSetup" && r.GetProperty("Progress").GetInt32() == 100);
        }

        [Fact]
        public async Task TaskMonitorShowsTheDummyRun()
        {
            var client = await factory.SignIn();
            // TasksDummyRun only starts the task; its completion is polled below.
            Assert.True((await client.PostJson("/CmsLogging/TasksDummyRun", new { })).GetProperty("Succes").GetBoolean());

            // Done when some task whose Identifier starts with DummyTaskActivity reports State
            // "Done".
            bool Done(JsonElement tasks) => Data(tasks).EnumerateArray().Any(t => t.GetProperty("Identifier").GetString().StartsWith("DummyTaskActivity") && t.GetProperty("State").GetString() == "Done");
            // Polls every 500 ms for up to 15 s; the assertion after the loop prints the last
            // overview on timeout.
            var deadline = DateTime.Now.AddSeconds(15);
            JsonElement overview;
            do
            {
                await Task.Delay(500);
                overview = await client.PostJson("/CmsLogging/TasksOverview", new { });
            }
            while (!Done(overview) && DateTime.Now < deadline);
            Assert.True(Done(overview), overview.ToString());
        }

        [Fact]
        public async Task ClearCachesResetsEveryCache()
        {
            var client = await factory.SignIn();
            // Only the success flag is checked here; the reset of each cache is covered in
            // CommonHelpersTests.
            var response = await client.PostJson("/CmsLogging/ClearCaches", new { });
            Assert.True(response.GetProperty("Succes").GetBoolean(), response.ToString());
        }

        [Fact]
        public async Task SchedulesAreSavedListedRunAndDeleted()
        {
            var client = await factory.SignIn();

            var details = await client.PostJson("/CmsSchedular/SchedularDetails", new { });
            // The details form lists the script types a schedule can run, by full type name;
            // MaintenanceService has to be one of them.
            var instances = details.GetProperty("FormData").GetProperty("dropdownScriptInstances").EnumerateArray().Select(e => e.GetString()).ToList();
            Assert.Contains(typeof(MaintenanceService).FullName, instances);

            // A schedule for domain 1 that runs MaintenanceService, with one child of the same
            // type and one limit spanning the whole day on any day (Day null).
            var saved = await client.PostJson("/CmsSchedular/SchedularSave", new
            {
                FkDomain = 1,
                Term = 2,
                Quantity = 6,
                Catchup = 0,
                ObjectType = typeof(MaintenanceService).FullName,
                Children = new[] { new { ObjectType = typeof(MaintenanceService).FullName } },
                Limits = new[] { new { Day = (int?)null, TimeStart = "00:00:00", TimeEnd = "23:59:59" } }
            });
            Assert.True(saved.GetProperty("Succes").GetBoolean(), saved.ToString());
            // The new schedule's Id, used to find it in the overview, in the scheduler and in the
            // delete call.
            var id = Data(saved).GetProperty("Id").GetUInt32();
            Assert.Single(Data(saved).GetProperty("Limits").EnumerateArray());
            Assert.Single(Data(saved).GetProperty("Children").EnumerateArray());

            var overview = await client.PostJson("/CmsSchedular/SchedularOverview", new { Page = 0, PageSize = 100 });
            Assert.Contains(Data(overview).EnumerateArray(), s => s.GetProperty("Id").GetUInt32() == id);

            // A stale, open reset request: the maintenance run (OnMaintenanceRun) expires it.
            var stale = new ActivityStreamEntity() { DateCreated = DateTime.Now.AddDays(-10), ObjData = "{}" };
            // Reuses the RequestPasswordChange activity row or creates and saves one first,
            // because the stream entry needs its Id in FkActivity.
            using (var helper = EntityHelper.Create())
            {
                var activity = helper.FetchEntity<ActivityEntity>(ActivityFields.Label == "RequestPasswordChange")
                    ?? new ActivityEntity() { Label = "RequestPasswordChange", ObjectType = typeof(RequestPasswordChangeActivity).FullName };
                if (activity.IsNew)
                    activity.Save(helper);
                stale.FkActivity = activity.Id;
                // Dated ten days back, the entry is old enough for the test to expect the
                // maintenance run to expire it.
                stale.Save(helper);
            }

            // The concrete CmsSchedular exposes Tick and HasInstances; Tick is called directly
            // every 200 ms until this schedule's instance has a LastRunOn, for at most 10 s.
            var schedular = (CmsSchedular)factory.Services.GetRequiredService<iCmsSchedular>();
            var deadline = DateTime.Now.AddSeconds(10);
            while (!schedular.HasInstances(typeof(MaintenanceService)).Any(i => i.Id == id && i.LastRunOn != null) && DateTime.Now < deadline)
            {
                schedular.Tick();
                await Task.Delay(200);
            }
            Assert.Contains(schedular.HasInstances(typeof(MaintenanceService)), i => i.Id == id && i.LastRunOn != null);
            // The test expects the run to have set the stale entry's Progress to -1.
            using (var helper = EntityHelper.Create())
                Assert.Equal((short)-1, helper.FetchEntity<ActivityStreamEntity>(ActivityStreamFields.Id == stale.Id).Progress);

            // After the delete, the Id must be gone from the overview.
            var deleted = await client.PostJson("/CmsSchedular/SchedularDelete", new { Id = id });
            Assert.True(deleted.GetProperty("Succes").GetBoolean());
            overview = await client.PostJson("/CmsSchedular/SchedularOverview", new { Page = 0, PageSize = 100 });
            Assert.DoesNotContain(Data(overview).EnumerateArray(), s => s.GetProperty("Id").GetUInt32() == id);

            // Neither children nor limits: saved, and loaded back without a limit.
            var bare = await client.PostJson("/CmsSchedular/SchedularSave", new { FkDomain = 1, Term = 2, Quantity = 6, Catchup = 0, ObjectType = typeof(MaintenanceService).FullName });
            Assert.True(bare.GetProperty("Succes").GetBoolean(), bare.ToString());
            // Sent without limits, Limits loads back as JSON null rather than as an empty array.
            Assert.Equal(JsonValueKind.Null, Data(bare).GetProperty("Limits").ValueKind);
            // The bare schedule is deleted again straight away, and that delete must succeed.
            Assert.True((await client.PostJson("/CmsSchedular/SchedularDelete", new { Id = Data(bare).GetProperty("Id").GetUInt32() })).GetProperty("Succes").GetBoolean());
        }

        [Fact]
        public async Task NodeChangesReachTheIndexAndTheRebuildRuns()
        {
            var client = await factory.SignIn();
            // Each index check below follows a ProcessMutations call, which is where the queued
            // mutations are applied.
            var tracker = factory.Services.GetRequiredService<MutationTracker<MutationHandlerContainer>>();
            var nodes = factory.Services.GetRequiredService<NodeLuceneMutationTracker>();

            // Setup saved its start node; its mutation reaches the index.
            tracker.ProcessMutations();
            // Node 2, the start node saved by setup, must be found by the query "Hello".
            Assert.Contains(nodes.QueryIndex("Hello", 1), n => n.NodeID == 2);

            // A delete mutation removes the node's document; the rebuild below brings it back.
            using (var scope = factory.Services.CreateScope())
            using (var context = scope.CreateLocalRequestSystemAccountContext())
            using (var helper = EntityHelper.Create())
                nodes.AddMutation(context, helper, 2, TypeOfMutation.Delete);
            // Applies the delete queued above, after which node 2 must be missing from the
            // results.
            tracker.ProcessMutations();
            Assert.DoesNotContain(nodes.QueryIndex("Hello", 1), n => n.NodeID == 2);

            // No polling follows: node 2 must be back in the index by the time the Create call
            // answers.
            var created = await client.GetAsync("/api/cms/indexes/Create");
            Assert.Equal(HttpStatusCode.OK, created.StatusCode);
            Assert.Contains("\"Succes\":true", await created.Content.ReadAsStringAsync());
            Assert.Contains(nodes.QueryIndex("Hello", 1), n => n.NodeID == 2);
        }

        /// <summary>
        /// Posts JSON while accepting text/event-stream and returns the whole stream body; the
        /// content-type check makes sure the action streamed instead of answering with plain JSON.
        /// </summary>
        private static async Task<string> Stream(HttpClient client, string url, object body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = JsonContent.Create(body) };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("text/event-stream"));
            var response = await client.SendAsync(request);
            Assert.StartsWith("text/event-stream", response.Content.Headers.ContentType?.ToString());
            return await response.Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task CallbackAndSseTests()
        {
            var client = await factory.SignIn();

            // The plain callback raises the counter by one, from 1 to 2.
            var ajax = await client.PostJson("/CmsTestSignals/CallbackTestsAjax", new { Value = "a", Counter = 1 });
            Assert.Equal(2, Data(ajax).GetProperty("Counter").GetInt32());

            // The SSE variant sends a Processing and a Done state, the latter carrying counter 4 +
            // 1 = 5.
            var sse = await Stream(client, "/CmsTestSignals/CallbackTestsAjaxWithSse", new { Value = "a", Counter = 4 });
            Assert.Contains("\"State\":\"Processing\"", sse);
            Assert.Contains("\"State\":\"Done\"", sse);
            Assert.Contains("\"Counter\":5", sse);

            // The stream carries the step messages, the value with its extra info, and a Moment
            // later than the one sent.
            var stream = await Stream(client, "/CmsTestSignals/CallbackTestsSse", new { Value = "abc", Counter = 1, Moment = "2024-01-01T00:00:00" });
            Assert.Contains("Message 5: Clearing resources", stream);
            Assert.Contains("abc some extra info", stream);
            Assert.Contains("\"Moment\":\"2024-02-06T00:00:00\"", stream);

            // The same action posted without the event-stream Accept header answers with Succes
            // false.
            var noStream = await client.PostJson("/CmsTestSignals/CallbackTestsSse", new { Value = "abc" });
            Assert.False(noStream.GetProperty("Succes").GetBoolean());

            // Return502 and the exception action are checked on the raw HTTP status (502 and 500),
            // without parsing a body.
            var bad = await client.PostAsJsonAsync("/CmsTestSignals/Return502", new { });
            Assert.Equal(HttpStatusCode.BadGateway, bad.StatusCode);

            var failed = await client.PostAsJsonAsync("/CmsTestSignals/CallbackTestsAjaxException", new { });
            Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
        }

        [Fact]
        public async Task SessionExpiryTestRunsInTheBackground()
        {
            var client = await factory.SignIn();
            // No timeout configured: the session's default applies.
            var settings = factory.Services.GetRequiredService<CmsSettingsHelper>();
            // The old timeout is kept so it can be put back right after the request; the null
            // setting is meant only for this call.
            var timeout = settings.SessionTimeout;
            settings.SessionTimeout = null;
            var response = await client.PostJson("/CmsTest/SessionTestExpire", new { });
            settings.SessionTimeout = timeout;
            Assert.True(response.GetProperty("Succes").GetBoolean(), response.ToString());
            // The answer is the await page URL of the started activity, with its key in the query.
            Assert.StartsWith("/CmsTest/AwaitActivity?key=", Data(response).GetString());

            var activities = factory.Services.GetRequiredService<ICmsActivitiesService>();
            using var helper = EntityHelper.Create();
            // The label comes from the activities service for SessionTestExpireActivity; the
            // newest stream entry, by highest Id, is polled every 200 ms for up to 10 s until
            // Progress reaches 100.
            var label = activities.GetActivityLabel<QuaraNo.Cms.Portal.Test.SessionTestExpireActivity>();
            var activity = helper.FetchEntity<ActivityEntity>(ActivityFields.Label == label);
            var deadline = DateTime.Now.AddSeconds(10);
            ActivityStreamEntity entry;
            do
            {
                await Task.Delay(200);
                entry = helper.FetchCollection<ActivityStreamEntity>(ActivityStreamFields.FkActivity == activity.Id).OrderByDescending(e => e.Id).First();
            }
            while (entry.Progress != 100 && DateTime.Now < deadline);
            Assert.Equal((short)100, entry.Progress);
        }

        private static Process StartSmtp(int port, StringBuilder output)
        {
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{port}") { RedirectStandardOutput = true, UseShellExecute = false });
            // Output arrives on another thread; locking the builder matches the locks in WaitFor.
            server.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            // A fixed 1.5 s pause gives the server time to start listening before the tests use
            // it.
            Thread.Sleep(1500);
            return server;
        }

        /// <summary>
        /// Checks the captured output every 100 ms for up to 10 s and returns it once it contains
        /// the text; on timeout it returns whatever it has, so the caller's Contains fails with the
        /// full output.
        /// </summary>
        private static async Task<string> WaitFor(StringBuilder output, string text)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < deadline)
            {
                lock (output)
                    if (output.ToString().Contains(text))
                        return output.ToString();
                await Task.Delay(100);
            }
            lock (output)
                return output.ToString();
        }

        [Fact]
        public async Task SmtpProfileIsSavedAndMailsArrive()
        {
            var port = FreePort();
            var output = new StringBuilder();
            // using only disposes the Process object; the server itself is ended by Kill in the
            // finally block.
            using var server = StartSmtp(port, output);
            try
            {
                var client = await factory.SignIn();
                // Reads the domain first so that Name, Description and Role go back unchanged
                // along with the new SMTP profile.
                var domain = Data(await client.PostJson("/CmsDomain/DomainSmtpDetails", new { Id = 1 }));
                var saved = await client.PostJson("/CmsDomain/DomainSmtpSave", new
                {
                    Id = 1,
                    Name = domain.GetProperty("Name").GetString(),
                    Description = domain.GetProperty("Description").GetString(),
                    Role = domain.GetProperty("Role").GetInt32(),
                    Smtp = new[] { new { Hostname = "127.0.0.1", Port = port, Ssl = false, Password = "secret", AddressFrom = "portal@example.org", AddressFromName = "Portal", Default = true } }
                });
                Assert.True(saved.GetProperty("Succes").GetBoolean(), saved.ToString());

                var loaded = Data(await client.PostJson("/CmsDomain/DomainSmtpDetails", new { Id = 1 }));
                var profile = Assert.Single(loaded.GetProperty("Smtp").EnumerateArray());
                Assert.Equal(port, profile.GetProperty("Port").GetInt32());
                Assert.True(profile.GetProperty("Default").GetBoolean());
                // The saved password is not sent back: it loads as JSON null.
                Assert.Equal(JsonValueKind.Null, profile.GetProperty("Password").ValueKind);

                // The test page's mail.
                var sent = await client.PostJson("/CmsTest/TestSendMail", new { Email = "someone@example.org" });
                Assert.True(sent.GetProperty("Succes").GetBoolean(), sent.ToString());
                // The text TestSendMail returns must show up in the server output, which shows
                // that the mail went through the local server.
                Assert.Contains(Data(sent).GetString(), await WaitFor(output, Data(sent).GetString()));

                // The password-reset mail, with a link that the change-password action accepts.
                var anonymous = factory.NewClient();
                await anonymous.GetAsync("/Login/Login");
                var reset = await anonymous.PostJson("/Login/RequestPasswordChange", new { Email = PortalFactory.AdminEmail });
                Assert.True(reset.GetProperty("Succes").GetBoolean(), reset.ToString());
                var text = await WaitFor(output, "/Login/ChangePassword/");
                // Takes the first href to /Login/ChangePassword/ from the mail; the key is its
                // last path segment, URL-unescaped.
                var link = System.Text.RegularExpressions.Regex.Match(text, "href=\"([^\"]*/Login/ChangePassword/[^\"]+)\"").Groups[1].Value;
                Assert.NotEmpty(link);
                var key = Uri.UnescapeDataString(link.Substring(link.LastIndexOf('/') + 1));
                using var scope = factory.Services.CreateScope();
                var requestContext = scope.CreateLocalRequestSystemAccountContext();
                // GetActivityByKey must resolve the key from the mail back to the reset request's
                // activity.
                Assert.NotNull(RequestPasswordChangeActivity.GetActivityByKey(requestContext, key));
            }
            finally
            {
                // Stops the SMTP server whether or not the assertions passed.
                server.Kill();
            }
        }
    }
}
