/*
 * Runs administrator setup through the shared factory, then checks how the portal answers
 * afterwards; parallel runs are off for the whole assembly, so test classes sharing the portal
 * never overlap.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaraNo.Cms.Portal.Tests
{
    [Collection(nameof(PortalCollection))]
    public class StartTests
    {
        private readonly PortalFactory factory;

        public StartTests(PortalFactory factory) => this.factory = factory;

        [Fact]
        public async Task Setup_runs_once_and_unknown_paths_are_404()
        {
            // Admin() opens /CmsSetup on the empty database and saves the setup form.
            await factory.Admin();

            var client = factory.NewClient();
            // Once setup has been saved, /CmsSetup answers 404, so it cannot be run a second time.
            Assert.Equal(404, (int)(await client.GetAsync("/CmsSetup")).StatusCode);
            var missing = await client.GetAsync("/no/such/page");
            Assert.Equal(404, (int)missing.StatusCode);
            Assert.StartsWith("text/html", missing.Content.Headers.ContentType?.MediaType);
            // Values are joined so the check still passes if the policy arrives in several
            // headers; GetValues throws if the header is absent.
            var csp = string.Join(";", missing.Headers.GetValues("Content-Security-Policy"));
            Assert.Contains("script-src 'self'", csp);
        }
    }
}
