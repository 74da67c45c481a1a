/*
 * Checks the portal home through the shared PortalFactory. An anonymous request is refused, /Cms
 * redirects to /Cms/Portal, and the page renders with its navigation list and account link.
 */
using System.Net;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>The portal home; the domain tabs and the site are in NodesTests.</summary>
    [Collection(nameof(PortalCollection))]
    public class DomainTests
    {
        private readonly PortalFactory factory;

        public DomainTests(PortalFactory factory) => this.factory = factory;

        [Fact]
        public async Task Portal_home_opens_with_its_menu()
        {
            var admin = await factory.SignIn();
            // A new client that has not signed in gets 401, not a redirect.
            Assert.Equal(HttpStatusCode.Unauthorized, (await factory.NewClient().GetAsync("/Cms/Portal")).StatusCode);
            var index = await admin.GetAsync("/Cms");
            Assert.Equal(HttpStatusCode.Redirect, index.StatusCode);
            Assert.EndsWith("/Cms/Portal", index.Headers.Location.ToString());

            var portal = await admin.GetAsync("/Cms/Portal");
            var html = await portal.Content.ReadAsStringAsync();
            // The status and body go into the failure message, so a failing run shows the error
            // page.
            Assert.True(portal.StatusCode == HttpStatusCode.OK, (int)portal.StatusCode + " " + html);
            Assert.Contains("<ul class=\"navigation\">", html);
            Assert.Contains("href=\"/CmsAuthentication/AccountOverview\"", html);
        }
    }
}
