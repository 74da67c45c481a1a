/*
 * Exercises sign-in and account management end to end over HTTP against the shared PortalFactory.
 * NewAccount makes accounts through the admin account editor; each test then signs in on its own
 * client and follows the JSON answers, whose Succes flag, Data payload and FormID decide the next
 * call. Signed-in calls carry the rv token in the X-Request-Validator header. Refresh, restoring
 * an expired session and impersonation all replace that token or the session behind it, so the
 * header has to be swapped afterwards. SetupDomain and NewAccount are internal, so other test
 * classes in the assembly can use them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using OtpNet;
using QuaraNo.Cms.TrackMutations;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>Sign-in, sessions, own account, accounts and authorizations.</summary>
    [Collection(nameof(PortalCollection))]
    public class SessionTests
    {
        /// <summary>
        /// The collection fixture is shared, so accounts made here stay in the database for later
        /// tests; each test therefore uses its own e-mail address.
        /// </summary>
        private readonly PortalFactory factory;

        public SessionTests(PortalFactory factory) => this.factory = factory;

        /// <summary>The domain setup made (the first one), from the domain list.</summary>
        internal static async Task<uint> SetupDomain(HttpClient admin)
        {
            var list = await admin.PostJson("/CmsDomain/DomainOverview", new { });
            // Takes the smallest id in the domain overview, the first domain made.
            return list.GetProperty("Data").EnumerateArray().Min(d => d.GetProperty("Id").GetUInt32());
        }

        /// <summary>An active account of the setup domain, made through the account editor's actions.</summary>
        internal static async Task<uint> NewAccount(PortalFactory factory, string email, string password, bool changeRequired = false, uint? authorization = null)
        {
            // Made by the admin's client; the account gets the setup domain, plus the given
            // authorization when one is passed and none otherwise.
            var admin = await factory.SignIn();
            var domain = await SetupDomain(admin);
            var auths = authorization == null ? new object[0] : new object[] { new { Id = authorization } };
            // A null Id asks for a new account, whose id comes back in Data; the forced-change
            // flag is always false on this first save.
            var account = new
            {
                Id = (uint?)null, Name = email, Email = email, IsActive = true, PasswordChangeRequired = false,
                Domains = new[] { new { FkDomain = domain, Authorizations = auths } }
            };
            var saved = await admin.PostJson("/CmsAuthentication/AccountSave", account);
            Assert.True(saved.GetProperty("Succes").GetBoolean(), saved.ToString());
            var id = saved.GetProperty("Data").GetProperty("Id").GetUInt32();
            // The password and its verification are sent equal, so the set can only fail on the
            // password's own rules.
            var set = await admin.PostJson("/CmsAuthentication/AccountSetPassword", new { FkAccount = id, Password = password, PasswordVerification = password });
            Assert.True(set.GetProperty("Succes").GetBoolean(), set.ToString());
            if (changeRequired)
            {
                // Setting a password ends a forced change, so the flag is saved afterwards.
                Assert.True((await admin.PostJson("/CmsAuthentication/AccountSave", account with { Id = id, PasswordChangeRequired = true })).GetProperty("Succes").GetBoolean());
            }
            return id;
        }

        private static async Task<JsonElement> SignInAs(HttpClient client, string email, string password)
        {
            // The login page is opened first, so the sign-in post comes from a client that has
            // loaded that page, as a browser would.
            await client.GetAsync("/Login/Login");
            return await client.PostJson("/Login/SignInAccount", new { Email = email, Password = password });
        }

        private static bool Succes(JsonElement e) => e.GetProperty("Succes").GetBoolean();

        /// <summary>
        /// Posts without reading the answer body, for calls that are expected to be refused with a
        /// status such as 401.
        /// </summary>
        private static async Task<int> Status(HttpClient client, string url, object body) => (int)(await client.PostAsJsonAsync(url, body)).StatusCode;

        [Fact]
        public async Task Sign_in_page_sign_in_refresh_and_sign_out()
        {
            await factory.Admin();
            var client = factory.NewClient();
            var page = await client.GetAsync("/Login/Login");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);

            // Data carries rv, which is sent back as X-Request-Validator on every call, and rt,
            // which is used only to refresh.
            var signIn = await client.PostJson("/Login/SignInAccount", new { Email = PortalFactory.AdminEmail, Password = PortalFactory.AdminPassword });
            Assert.True(Succes(signIn), signIn.ToString());
            var rv = signIn.GetProperty("Data").GetProperty("rv").GetString();
            var rt = signIn.GetProperty("Data").GetProperty("rt").GetString();
            client.DefaultRequestHeaders.Add("X-Request-Validator", rv);
            Assert.True(Succes(await client.PostJson("/CmsAccount/Details", new { })));

            // Keep alive: new tokens; the old rv is refused from then on.
            var refresh = await client.PostJson("/Login/LoginRefresh", new { rt });
            Assert.True(Succes(refresh), refresh.ToString());
            var newRv = refresh.GetProperty("Data").GetProperty("rv").GetString();
            Assert.NotEqual(rv, newRv);
            Assert.Equal(401, await Status(client, "/CmsAccount/Details", new { }));
            client.DefaultRequestHeaders.Remove("X-Request-Validator");
            client.DefaultRequestHeaders.Add("X-Request-Validator", newRv);
            Assert.True(Succes(await client.PostJson("/CmsAccount/Details", new { })));
            // The old rt is spent as well: a second refresh with it fails.
            Assert.False(Succes(await client.PostJson("/Login/LoginRefresh", new { rt })));

            // Sign-out answers with a redirect, after which the protected call no longer succeeds.
            Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/Login/SignOut")).StatusCode);
            Assert.NotEqual(200, await Status(client, "/CmsAccount/Details", new { }));
        }

        [Fact]
        public async Task Wrong_password_is_counted_until_the_account_is_locked()
        {
            await NewAccount(factory, "locked@portal.test", "Locked-Password-1");
            var client = factory.NewClient();
            // Five wrong passwords in a row; the lock must be in place by then at the latest,
            // because the right password is refused next.
            for (var i = 0; i < 5; i++)
            {
                Assert.False(Succes(await SignInAs(client, "locked@portal.test", "wrong-password")));
            }
            var right = await SignInAs(client, "locked@portal.test", "Locked-Password-1");
            Assert.False(Succes(right), right.ToString());
        }

        [Fact]
        public async Task Two_factor_setup_then_sign_in_needs_the_right_code()
        {
            await NewAccount(factory, "totp@portal.test", "Totp-Password-1");
            var client = await factory.SignIn("totp@portal.test", "Totp-Password-1");
            var setup = await client.PostJson("/CmsAccount/Details2Fa", new { });
            // Key holds the new shared secret in base32 and is sent back whole with every
            // validation, so the server can check the code against it.
            var key = setup.GetProperty("Data").GetProperty("Key");
            var totp = new Totp(Base32Encoding.ToBytes(key.GetProperty("SecretKey").GetString()));
            // The current code plus one, wrapped at 1000000 and padded to six digits, so 999999
            // becomes 000000; this makes it differ from the current code.
            var wrong = ((int.Parse(totp.ComputeTotp()) + 1) % 1000000).ToString("D6");
            Assert.False(Succes(await client.PostJson("/CmsAccount/Details2FaValidate", new { Key = key, Validate = wrong })));
            var valid = await client.PostJson("/CmsAccount/Details2FaValidate", new { Key = key, Validate = totp.ComputeTotp() });
            Assert.True(Succes(valid), valid.ToString());

            var other = factory.NewClient();
            var first = await SignInAs(other, "totp@portal.test", "Totp-Password-1");
            // With two-factor sign-in on, the password alone only returns the 2fa form; SignIn2Fa
            // then needs the e-mail, the password and a code.
            Assert.Equal("2fa", first.GetProperty("FormID").GetString());
            var body = new { Email = "totp@portal.test", Password = "Totp-Password-1", Totp = wrong };
            Assert.False(Succes(await other.PostJson("/Login/SignIn2Fa", body)));
            var signIn = await other.PostJson("/Login/SignIn2Fa", body with { Totp = totp.ComputeTotp() });
            Assert.True(Succes(signIn), signIn.ToString());
        }

        [Fact]
        public async Task Forced_password_change_at_sign_in()
        {
            await NewAccount(factory, "forced@portal.test", "Forced-Password-1", changeRequired: true);
            var client = factory.NewClient();
            var first = await SignInAs(client, "forced@portal.test", "Forced-Password-1");
            // The password is right, but instead of signing in the answer asks for the change
            // form.
            Assert.Equal("ChangePasswordForm", first.GetProperty("FormID").GetString());
            var changed = await client.PostJson("/Login/SignInChangePasswordForAccount",
                new { Email = "forced@portal.test", Password = "Forced-Password-1", PW1 = "Forced-Password-2", PW2 = "Forced-Password-2" });
            Assert.True(Succes(changed), changed.ToString());
            // Only the new password signs in from now on.
            await factory.SignIn("forced@portal.test", "Forced-Password-2");
        }

        [Fact]
        public async Task My_account_details_save_and_password_change()
        {
            var id = await NewAccount(factory, "mine@portal.test", "Mine-Password-1");
            var client = await factory.SignIn("mine@portal.test", "Mine-Password-1");
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/CmsAccount/Account")).StatusCode);
            var details = await client.PostJson("/CmsAccount/Details", new { });
            Assert.Equal("mine@portal.test", details.GetProperty("Data").GetProperty("Email").GetString());

            // The account saves its own details by its own id; reading the details back shows the
            // new name.
            var saved = await client.PostJson("/CmsAccount/Save", new { Id = id, Name = "Mine renamed", Email = "mine@portal.test" });
            Assert.True(Succes(saved), saved.ToString());
            Assert.Equal("Mine renamed", (await client.PostJson("/CmsAccount/Details", new { })).GetProperty("Data").GetProperty("Name").GetString());

            // No current password is sent; the signed-in session identifies the account.
            var pw = await client.PostJson("/CmsAccount/CurrentAccountPWChange", new { PW1 = "Mine-Password-2", PW2 = "Mine-Password-2" });
            Assert.True(Succes(pw), pw.ToString());
            await factory.SignIn("mine@portal.test", "Mine-Password-2");
        }

        // The uploaded avatar is kept as that account's own, shown after a reload; a second one replaces it.
        [Fact]
        public async Task Uploaded_avatar_is_kept_for_that_account_only()
        {
            await NewAccount(factory, "avatar@portal.test", "Avatar-Password-1");
            var client = await factory.SignIn("avatar@portal.test", "Avatar-Password-1");
            // Each upload is a 64 by 64 PNG that differs only in the byte passed as red, so the
            // two uploads give different thumbnails.
            async Task<string> Upload(byte red)
            {
                using var form = new MultipartFormDataContent { { new ByteArrayContent(NodesTests.Png(64, 64, red)), "FileUpload", "me.png" } };
                var uploaded = JsonDocument.Parse(await (await client.PostAsync("/CmsAccount/UploadAvatar", form)).Content.ReadAsStringAsync()).RootElement;
                return uploaded.GetProperty("Data")[0].GetProperty("Thumbnail").GetString();
            }

            var first = await Upload(255);
            Assert.Contains(first, WebUtility.HtmlDecode(await client.GetStringAsync("/CmsAccount/Account")));
            var second = await Upload(0);
            var page = WebUtility.HtmlDecode(await client.GetStringAsync("/CmsAccount/Account"));
            Assert.Contains(second, page);
            Assert.DoesNotContain(first, page);
            // The admin's account page must not show this account's avatar.
            Assert.DoesNotContain(second, WebUtility.HtmlDecode(await (await factory.SignIn()).GetStringAsync("/CmsAccount/Account")));

            // Text named .png is refused and the avatar stays.
            using var text = new MultipartFormDataContent { { new ByteArrayContent("not an image"u8.ToArray()), "FileUpload", "not-image.png" } };
            var refused = JsonDocument.Parse(await (await client.PostAsync("/CmsAccount/UploadAvatar", text)).Content.ReadAsStringAsync()).RootElement;
            // The content is checked, not the .png name, and the earlier avatar is kept.
            Assert.False(Succes(refused));
            Assert.Equal("File type not allowed", refused.GetProperty("Error").GetString());
            Assert.Contains(second, WebUtility.HtmlDecode(await client.GetStringAsync("/CmsAccount/Account")));
        }

        // A call of an expired session gets the restore form and key; signing in there restores the session, once.
        [Fact]
        public async Task Expired_session_is_restored_in_place_once()
        {
            var client = await factory.SignIn();
            // A test action ends the session on the server, while the client keeps its cookies and
            // its rv.
            await client.GetAsync("/CmsTest/ExpireSession");
            var expired = await client.PostAsJsonAsync("/CmsAccount/Details", new { });
            Assert.Equal(HttpStatusCode.Unauthorized, expired.StatusCode);
            var answer = JsonDocument.Parse(await expired.Content.ReadAsStringAsync()).RootElement;
            // sre is the restore key: it is embedded in the restore HTML, and the sign-in form
            // sends it back with the credentials.
            var sre = answer.GetProperty("sre").GetString();
            Assert.Contains(sre, answer.GetProperty("ExpireHtml").GetString());
            Assert.Equal("/Login/LoginExpired", answer.GetProperty("RestoreUrl").GetString());

            // A wrong password does not spend the key, because the right password still restores
            // the session afterwards.
            Assert.False(Succes(await client.PostJson("/Login/LoginExpired", new { Email = PortalFactory.AdminEmail, Password = "wrong", sre })));
            var restored = await client.PostJson("/Login/LoginExpired", new { Email = PortalFactory.AdminEmail, Password = PortalFactory.AdminPassword, sre });
            Assert.True(Succes(restored), restored.ToString());
            client.DefaultRequestHeaders.Remove("X-Request-Validator");
            // The restore returns a new rv, which replaces the old header before the next call.
            client.DefaultRequestHeaders.Add("X-Request-Validator", restored.GetProperty("Data").GetProperty("rv").GetString());
            Assert.True(Succes(await client.PostJson("/CmsAccount/Details", new { })));
            // The key works only once, so a second restore with it does not answer 200.
            Assert.NotEqual(HttpStatusCode.OK, (await client.PostAsJsonAsync("/Login/LoginExpired", new { Email = PortalFactory.AdminEmail, Password = PortalFactory.AdminPassword, sre })).StatusCode);
        }

        [Fact]
        public async Task Impersonation_takes_over_an_active_account()
        {
            var id = await NewAccount(factory, "other@portal.test", "Other-Password-1");
            var admin = await factory.SignIn();
            // After impersonation, the admin's own client acts as the other account.
            var taken = await admin.PostJson("/CmsAuthentication/AccountImpersonate", new { Id = id });
            Assert.True(Succes(taken), taken.ToString());
            Assert.Equal("other@portal.test", (await admin.PostJson("/CmsAccount/Details", new { })).GetProperty("Data").GetProperty("Email").GetString());
        }

        [Fact]
        public async Task Accounts_are_listed_searched_and_opened()
        {
            var id = await NewAccount(factory, "listed@portal.test", "Listed-Password-1");
            var admin = await factory.SignIn();
            // Renamed, so only the account index (a word of the e-mail address) answers the query;
            // the database compares the whole address.
            Assert.True(Succes(await admin.PostJson("/CmsAuthentication/AccountSave", new { Id = id, Name = "Lis Ted", Email = "listed@portal.test", IsActive = true })));
            // Changes to the account index are queued as mutations; processing them here makes the
            // renamed account searchable before the query runs.
            factory.Services.GetRequiredService<MutationTracker<MutationHandlerContainer>>().ProcessMutations();
            var list = await admin.PostJson("/CmsAuthentication/AccountOverviewList", new { Filter = new { Query = "listed" } });
            Assert.Contains(list.GetProperty("Data").EnumerateArray(), a => a.GetProperty("Name").GetString() == "Lis Ted");

            Assert.True(Succes(await admin.PostJson("/CmsAuthentication/AccountDetailsNew", new { })));
            // Opening an existing account returns its stored e-mail address.
            var details = await admin.PostJson("/CmsAuthentication/AccountDetails", new { Id = id });
            Assert.Equal("listed@portal.test", details.GetProperty("Data").GetProperty("Email").GetString());
        }

        [Fact]
        public async Task Authorizations_grant_a_role_that_was_refused()
        {
            await NewAccount(factory, "plain@portal.test", "Plain-Password-1");
            var plain = await factory.SignIn("plain@portal.test", "Plain-Password-1");
            // Without an authorization, the account is refused both the account list and the
            // domain overview with 401.
            Assert.Equal(401, await Status(plain, "/CmsAuthentication/AccountOverviewList", new { }));
            Assert.Equal(401, await Status(plain, "/CmsDomain/DomainOverview", new { }));

            var admin = await factory.SignIn();
            Assert.True(Succes(await admin.PostJson("/CmsAuthentication/AuthorizationNew", new { })));
            // The new authorization holds the single role 3; its id from Data is given to the next
            // account.
            var saved = await admin.PostJson("/CmsAuthentication/AuthorizationSave", new { Label = "Managers", Roles = new[] { 3 } });
            Assert.True(Succes(saved), saved.ToString());
            var authId = saved.GetProperty("Data").GetProperty("Id").GetUInt32();
            var list = await admin.PostJson("/CmsAuthentication/AuthorizationOverview", new { });
            Assert.Contains(list.GetProperty("Data").EnumerateArray(), a => a.GetProperty("Label").GetString() == "Managers");
            var details = await admin.PostJson("/CmsAuthentication/AuthorizationDetails", new { Id = authId });
            Assert.Equal("Managers", details.GetProperty("Data").GetProperty("Label").GetString());
            Assert.True(Succes(await admin.PostJson("/CmsAuthentication/AuthorizationReset", new { })));

            await NewAccount(factory, "manager@portal.test", "Manager-Password-1", authorization: authId);
            var manager = await factory.SignIn("manager@portal.test", "Manager-Password-1");
            Assert.True(Succes(await manager.PostJson("/CmsAuthentication/AccountOverviewList", new { })));
            // The role opens the account list but still not the domain overview.
            Assert.Equal(401, await Status(manager, "/CmsDomain/DomainOverview", new { }));
        }
    }
}
