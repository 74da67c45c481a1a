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
            Assert.Equal(404, (int)(await client.GetAsync("/CmsSetup")).StatusCode);
            Assert.Equal(404, (int)(await client.GetAsync("/no/such/page")).StatusCode);
        }
    }
}
