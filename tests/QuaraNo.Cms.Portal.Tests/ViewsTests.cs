/*
 * Signs in as administrator, requests each listed page and dynamic form, and checks the status and
 * key markup; a second test renders an inline script template directly, without the server. Forms
 * are reached through /DynamicForm/Form/{id}, where the id comes from DynamicFormHelper.ViewPathID
 * applied to the view's app-relative path.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Razor;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Portal.Common.Test;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>
    /// The present views render through their actions, or through the form endpoint, for the
    /// signed-in administrator.
    /// </summary>
    [Collection(nameof(PortalCollection))]
    public class ViewsTests
    {
        private readonly PortalFactory factory;

        public ViewsTests(PortalFactory factory) => this.factory = factory;

        /// <summary>
        /// Full-page actions; each must render inside the portal layout with its navigation and the
        /// jQuery script.
        /// </summary>
        private static readonly string[] pages =
        {
            "/Cms/About", "/CmsLogging/Log", "/CmsLogging/Activities", "/CmsTest/CmsElementTest", "/CmsDomain/Domain",
        };

        /// <summary>
        /// Form views are given without the ~/Portal/Views/ prefix and the .cshtml extension, which
        /// are added before the id is computed.
        /// </summary>
        private static readonly string[] forms =
        {
            "CmsAuthentication/Forms/AccountFilter", "CmsAuthentication/Forms/AuthorizationsDetails", "CmsTest/Forms/CallbackTestsAjaxForm",
            "CmsDomain/Forms/DomainTabs", "CmsDomain/Forms/DomainIcon", "CmsDomain/Forms/DomainSiteOwner", "CmsDomain/Forms/DomainSmtp",
            "CmsDomain/Forms/DomainSmtpDetails", "CmsDomain/Forms/DomainServiceWorker", "CmsAccount/Forms/Setup2Fa", "Login/Forms/LoginTab",
        };

        [Fact]
        public async Task PresentViewsRender()
        {
            var client = await factory.Admin();

            var incompatible = await client.GetAsync("/CmsError/Incompatible");
            var text = await incompatible.Content.ReadAsStringAsync();
            // The unsupported-browser page must answer 406 Not Acceptable; the body is used as the
            // failure message, so an unexpected page is visible.
            Assert.True(incompatible.StatusCode == HttpStatusCode.NotAcceptable, text);
            Assert.Contains("Your browser is not supported", text);

            foreach (var page in pages)
            {
                var response = await client.GetAsync(page);
                var html = await response.Content.ReadAsStringAsync();
                // On failure the message shows the path, the status code and the end of the body.
                Assert.True(response.StatusCode == HttpStatusCode.OK, page + ": " + (int)response.StatusCode + " " + Tail(html));
                Assert.Contains("<div class=\"portalView", html);
                Assert.Contains("<ul class=\"navigation\">", html);
                Assert.Contains("/lib/jquery/dist/jquery.min.js", html);
            }

            foreach (var form in forms)
            {
                var id = DynamicFormHelper.ViewPathID("~/Portal/Views/" + form + ".cshtml");
                var response = await client.GetAsync("/DynamicForm/Form/" + id);
                var html = await response.Content.ReadAsStringAsync();
                Assert.True(response.StatusCode == HttpStatusCode.OK, form + ": " + (int)response.StatusCode + " " + Tail(html));
                // The uid is taken from the script's form:has(>[data-uid=...]) selector; if no
                // such selector exists, the group value is empty and the next check fails.
                var uid = Regex.Match(html, @"form:has\(>\[data-uid=(\w+)\]\)").Groups[1].Value;
                // The same uid must also appear as a quoted data-uid attribute, so the script's
                // selector points at an element in the markup.
                Assert.True(uid.Length > 0 && html.Contains("data-uid=\"" + uid + "\""), form + ": ScriptUID marker");
            }

            // The authorization form's type select sends numbers, so Page is matched by its number.
            var authorization = await client.GetStringAsync("/DynamicForm/Form/" + DynamicFormHelper.ViewPathID("~/Portal/Views/CmsAuthentication/Forms/AuthorizationsDetails.cshtml"));
            // Casting the enum gives its number, so the rendered script must contain a case label
            // with that number.
            Assert.Contains("case " + (int)QuaraNo.Cms.Entities.AuthorizationType.Page + ":", authorization);

            // An id that maps to no view gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/DynamicForm/Form/unknown")).StatusCode);
        }

        // A view's OnRenderViewDone template is written into the rendered options.
        [Fact]
        public void Inline_template_renders_its_view_done_handler()
        {
            var template = new InlineJavascriptTemplate().OnRenderViewDone(_ => new HelperResult(w => w.WriteAsync("function () { done(); }")));
            // The handler is written as raw function text, unquoted, as the value of
            // renderViewDone.
            Assert.Equal("{\"renderViewDone\":function () { done(); }}", template.Render().ToString());
        }

        /// <summary>
        /// A 5000-character body keeps its last 2000 characters, starting at index 3000; bodies of
        /// 2000 characters or fewer are returned whole.
        /// </summary>
        private static string Tail(string html) => html.Length > 2000 ? html.Substring(html.Length - 2000) : html;
    }
}
