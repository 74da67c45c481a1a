/*
 * Provides a set of diagnostic portal endpoints for authenticated users: pages that render test
 * views, ajax actions that echo or validate posted models, and actions that change session,
 * culture, cookie and CSP state for the current request. Every action works through the
 * RequestContext inherited from PortalControllerBase and resolves its services from it on each
 * call, so actions share no state with each other. Some actions depend on a call order.
 * SessionTestExpire queues background work and returns a URL that the client then polls through
 * AwaitActivity. DownloadFileTest registers an in-memory download that Download later looks up by
 * key. CallbackTestsSse and ConnectSse hold the request open as a server-sent event stream while a
 * SignalHandlerClient delivers messages.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Compilation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Cms.CSP;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.ErrorHandling;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.Media.FileCache;
using QuaraNo.Cms.MonitorExecution;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Cms.Portal.Common.Rss;
using QuaraNo.Cms.Portal.Common.Test;
using QuaraNo.Cms.Portal.Test;
using QuaraNo.Cms.Portal.Test.Entities;
using QuaraNo.Cms.Requests;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.Signals;
using QuaraNo.Cms.Smtp;
using QuaraNo.Common;
using QuaraNo.Common.Mail;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;
using System.Text;
using QuaraNo.Cms.Download;
using QuaraNo.Cms.EndPoints;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Class-wide requirement for the Authenticated role; several actions below carry their own
    /// AuthorizationRequired attribute, set to false, true or a named role.
    /// </summary>
    [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
    public class CmsTestController : PortalControllerBase
    {
        public readonly IServiceProvider ServiceProvider;
        /// <summary>
        /// Used by Download to log each request and by the error handler in CallbackTestsSse, which
        /// calls it null-conditionally.
        /// </summary>
        public readonly ILogger Logger;

        /// <summary>
        ///   Default constructor of CmsTestController
        /// </summary>
        public CmsTestController(CmsRequestContext requestContext, IServiceProvider serviceProvider, ILogger<CmsTestController> logger) : base(requestContext)
        {
            ServiceProvider = serviceProvider;
            Logger = logger;
        }

        /// <summary>
        /// The body always returns ok, so whether a caller receives it depends only on the check
        /// for the role named SomeRole.
        /// </summary>
        [AuthorizationRequired("SomeRole")]
        public IActionResult TestAuthorization()
        {
            return Content("ok");
        }

        /// <summary>
        /// Always throws, so a call exercises error handling for an action declared to return a
        /// file; it needs no authorization but is limited by DebugOrBetaEnvironment.
        /// </summary>
        [AuthorizationRequired(false)]
        [DebugOrBetaEnvironment]
        public FileResult GetFile()
        {
            throw new Exception("Failed");
        }

        /// <summary>
        /// Same as GetFile, but also marked as an ajax request, so the thrown exception goes
        /// through the ajax request path.
        /// </summary>
        [AuthorizationRequired(false)]
        [DebugOrBetaEnvironment]
        [AjaxRequest]
        public FileResult GetJson()
        {
            throw new Exception("Failed");
        }

        /// <summary>
        /// Returns every Tag value matching the term wrapped in percent signs; for example, red is
        /// queried as %red%. When the value returned by Slim is null or empty, Data stays null and
        /// the response still reports success.
        /// </summary>
        [AjaxRequest]
        public IActionResult SearchTags([FromBody] SearchTagsModel model)
        {
            var response = new VerboseResponseResult() { Succes = true };
            string search;
            // search is assigned inside the condition, so the query below uses the value returned
            // by Slim and not the raw posted string.
            if (!string.IsNullOrEmpty(search = model.search.Slim()))
            {
                // The helper is created just for the single-field fetch and is disposed as soon as
                // it returns.
                using (var entityHelper = EntityHelper.Create())
                    response.Data = entityHelper.FetchListSingleField<string>(TagFields.Tag, TagFields.Tag % $"%{ search }%");
                response.Succes = true;
            }
            return Json(response);
        }

        /// <summary>
        /// Request body for SearchTags; only the search value is bound.
        /// </summary>
        public class SearchTagsModel
        {
            public string search { get; set; }
        }


        /// <summary>
        /// Sets DateModified of the current session row to exactly the session timeout in the past,
        /// or 28800 seconds when no timeout is configured. For example, a timeout of 600 gives a
        /// DateModified 600 seconds before now. ExpireSession below goes one second further.
        /// </summary>
        public IActionResult SessionExpire()
        {
            using (var entityHelper = EntityHelper.Create())
            {
                // The filter limits the update to the row whose Id equals the current SessionId,
                // so other sessions are untouched.
                entityHelper.UpdateDirect(new SessionEntity()
                {
                    DateModified = DateTime.Now.AddSeconds(-1 * (RequestContext.Settings().SessionTimeout ?? 28800))
                },
                   SessionFields.Id == RequestContext.Session.SessionId);
            }

            return Content("oK");
        }

        public IActionResult TestMaps()
        {
            // Renders the maps test view by its explicit path.
            return View("~/Portal/Views/CmsTest/TestMaps.cshtml");
        }


        /// <summary>
        /// Registers the page as a hidden node in the Testing group and tab, with Order 3.
        /// </summary>
        [PortalNode(Name = "Cookie settings", Hide = true, Group = CmsPageGroup.Testing, Tabgroup = "Testing", Order = 3)]
        public ActionResult CookieSettings()
        {
            return View("~/Portal/Views/CmsCookies/CookieSettings.cshtml");
        }

        /// <summary>
        /// Applies SetCookieSettings first and only then reads the cookie settings back from
        /// RequestContext, so the returned model reflects what that call stored. AllowAnalytics is
        /// the inverse of DisableAnalytics.
        /// </summary>
        [AjaxRequest]
        public virtual JsonResult SetCookieAccepted([FromBody] CookieSettingsModel model)
        {
            this.SetCookieSettings();
            var result = this.CreateResponse();
            var settings = RequestContext.CookieSettings();

            result.Data = new CookieSettingsModel()
            {
                Set = true,
                AllowAnalytics = !settings.DisableAnalytics,
                AllowSocialMedia = settings.AllowSocialMedia
            };
            result.Succes = true;

            return Json(result);
        }


        /// <summary>
        /// Differs from SetCookieAccepted only in passing the posted model to SetCookiePreferences.
        /// The response is built the same way, from the settings read back afterwards.
        /// </summary>
        [AjaxRequest]
        public virtual JsonResult SetCookiePrefs([FromBody] CookieSettingsModel model)
        {
            this.SetCookiePreferences(model);

            var result = this.CreateResponse();

            var settings = RequestContext.CookieSettings();

            result.Data = new CookieSettingsModel()
            {
                Set = true,
                AllowAnalytics = !settings.DisableAnalytics,
                AllowSocialMedia = settings.AllowSocialMedia
            };


            result.Succes = true;

            return Json(result);
        }

        /// <summary>
        /// Hidden Testing page with Order 4; its view uses SessionCultureDetails and
        /// SessionCultureUpdate.
        /// </summary>
        [PortalNode(Name = "Culture", Hide = true, Group = CmsPageGroup.Testing, Tabgroup = "Testing", Order = 4)]
        public IActionResult SessionCulture()
        {
            return View("~/Portal/Views/CmsTest/SessionCulture.cshtml");
        }

        /// <summary>
        /// Reports four values side by side: the thread's CurrentCulture, the culture held by
        /// RequestContext, the session's FkSessionCulture, and the result of ValidateRequest under
        /// DomainMatch. FkSessionCulture is null when the session is not a CmsEntitySession.
        /// </summary>
        [AjaxRequest]
        [SessionUpdate, SessionRequestValidator]
        public IActionResult SessionCultureDetails()
        {
            var result = this.CreateResponse<SessionCultureTestModel>();
            result.Data = new SessionCultureTestModel()
            {
                Culture = System.Globalization.CultureInfo.CurrentCulture.ToString(),
                RequestCulture = RequestContext.GetCulture()?.ToString(),
                FkSessionCulture = (RequestContext.Session as CmsEntitySession)?.FkSessionCulture,
                DomainMatch = RequestContext.ValidateRequest()
            };
            result.Succes = true;

            return Json(result);
        }

        /// <summary>
        /// Looks up the posted FkSessionCulture in the cached culture list. With no model, no cache
        /// or no matching Id, it falls back to the DefaultCulture from RequestContext.Culture().
        /// The chosen culture is set on the request first and then on the session, and the response
        /// is built the same way as in SessionCultureDetails.
        /// </summary>
        [AjaxRequest]
        public IActionResult SessionCultureUpdate([FromBody] SessionCultureTestModel model)
        {
            var culture = RequestContext.CultureCache()?.FirstOrDefault(c => c.Id == model?.FkSessionCulture);
            // A match is turned into a new CultureInfo from its Culture name, so an invalid name
            // stored in the cache throws CultureNotFoundException here.
            var newCulture = culture != null ? new System.Globalization.CultureInfo(culture.Culture) : RequestContext.Culture().DefaultCulture;
            RequestContext.SetCulture(newCulture);
            RequestContext.Session.SetCulture(newCulture, true);

            var result = this.CreateResponse<SessionCultureTestModel>();
            result.Data = new SessionCultureTestModel()
            {
                Culture = System.Globalization.CultureInfo.CurrentCulture.ToString(),
                RequestCulture = RequestContext.GetCulture()?.ToString(),
                FkSessionCulture = (RequestContext.Session as CmsEntitySession)?.FkSessionCulture,
                DomainMatch = RequestContext.ValidateRequest()
            };
            result.Succes = true;

            return Json(result);
        }


        public JsonResult ValidateDomainDns(string name)
        {
            var domainHelper = RequestContext.GetService<IDomainRequestService>();
            var domains = RequestContext.DomainCache();
            var dns = RequestContext.DomainDnsCache();
            var dr = domainHelper.GetDomain(HttpContext);
            var drr = (RequestContext as RequestHelper)?.DetectDomainRefresh(dr);

            DomainRequestResult drDns = null;
            CmsRequestedDomainResult drrDns = null;
            // Without a name, drDns and drrDns stay null and are serialized as nulls next to the
            // real results.
            if (!string.IsNullOrEmpty(name))
            {
                // new Uri throws UriFormatException when name cannot form a valid URI, for example
                // when it contains a space.
                drDns = domainHelper.DetectAndSetDomain(new DomainRequestResult()
                {
                    RequestUri = new Uri("http://" + name),
                    RequestedHostname = name
                }, domains, dns);
                drrDns = (RequestContext as RequestHelper)?.DetectDomainRefresh(drDns);
            }

            return Json(new { dr, drr, drDns, drrDns });
        }

        /// <summary>
        /// The route makes tab an optional last path segment; its value, or null, is passed to the
        /// view through ViewData under selected-tab.
        /// </summary>
        [PortalNode(Name = "Test", Group = CmsPageGroup.Testing, Tabgroup = "Testing", Order = 1)]
        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        [Route("[controller]/[action]/{tab?}")]
        public IActionResult CmsElementTest(string tab)
        {
            ViewData["selected-tab"] = tab;
            return View("~/Portal/Views/CmsTest/CmsElementTest.cshtml");
        }

        /// <summary>
        /// Fills CmsElementTestModel with fixed sample values of many kinds: dates, a time of day,
        /// an enum list, schedule rows, and signed, unsigned, float, double, decimal and bool
        /// values. It also sets FormData to an Id list of 1 to 4. SerializedID 1234 is the exact
        /// value CmsElementTestSave later requires.
        /// </summary>
        [AjaxRequest, SessionRequestValidator, SessionUpdate]
        public IActionResult CmsElementTestDetails([FromBody] SessionRequestModel model)
        {
            var response = CreateResponse<CmsElementTestModel>();
            response.Data = new CmsElementTestModel()
            {
                SerializedID = 1234,
                FilledDate = DateTime.SpecifyKind(new DateTime(2015, 11, 14), DateTimeKind.Local),
                FilledWithTimeDate = DateTime.Now,
                FilledTime = DateTime.Now.TimeOfDay,
                SomeCheckSetsRequired = true,
                CheckboxList = new List<CmsElementTestModel.CmsElementFieldTest>()
                {
                    CmsElementTestModel.CmsElementFieldTest.Value2,
                    CmsElementTestModel.CmsElementFieldTest.Value99
                },
                Schedule = new List<CmsElementTestScheduleModel>()
                {
                    new CmsElementTestScheduleModel(){ Id = 99, ScheduledDay = new DateTime(2015, 8, 25)},
                    new CmsElementTestScheduleModel(){ Id = 12, ScheduledDay = new DateTime(2014, 2, 2)},
                },

                iValue = -999,
                uiValue = 999,
                fValue = 0.12345F,
                dValue = 3.4563F,
                dcValue = 12.3457M,
                sValue = 99,
                boolValue = true,
                dtValue = DateTime.Now,
                SomeCurrency = 1234.45F
            };
            response.FormData = new
            {
                Id = new List<int>() { 1, 2, 3, 4 }
            };
            response.Succes = true;

            return Json(response);
        }

        /// <summary>
        /// A null body throws, and a SerializedID other than 1234 adds a model error. Otherwise
        /// FilledWithTimeDate is round-tripped through the database. The result returns both the
        /// stored DateTest and the posted value as a string so the two can be compared.
        /// </summary>
        [AjaxRequest, AuthorizationRequired(CmsAuthorizationRoles.Authenticated), SessionRequestValidator]
        public IActionResult CmsElementTestSave([FromBody] CmsElementTestModel model)
        {
            var response = CreateResponse<CmsElementTestModel>();
            if (model == null)
                throw new Exception("No object was passed to this action");

            if (model == null || model.SerializedID != 1234)
                ModelState.AddModelError("SerializedID", "Missing default value");

            if (!ModelState.IsValid)
                response.SetError(this.ModelState);
            else
            { //Dummy validation, to be done in test class
                response.Succes = true;
                response.Data = model;
                using (var helper = EntityHelper.Create())
                {
                    var testEntity = new TestEntity()
                    {
                        DateTest = model.FilledWithTimeDate.Value
                    };
                    testEntity.Save(helper);

                    // The entity is fetched again by its new Id, so TestDateDatabase shows what
                    // the database stored rather than the in-memory value.
                    testEntity = helper.FetchEntity<TestEntity>(TestFields.Id == testEntity.Id);
                    response.Data.TestDateDatabase = testEntity.DateTest;
                    response.Data.TestValue = model.FilledWithTimeDate.ToString();
                }
            }

            return Json(response);
        }


        [PortalNode(Name = "Test email", Group = CmsPageGroup.Testing, Tabgroup = "Testing", Order = 2, Hide = true)]
        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        public IActionResult CmsEmailTest()
        {
            return View("~/Portal/Views/CmsTest/CmsEmailTest.cshtml");
        }

        /// <summary>
        /// Lists the domain's SMTP profiles as pairs of Id and host:port. A profile without a port
        /// is shown with 25; for example, host mail with no port becomes mail:25.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult SendEmailDetails()
        {
            var smtpService = RequestContext.GetService<ISmtpService>();
            var response = CreateResponse();
            response.Succes = true;
            response.FormData = new
            {
                Profiles = RequestContext.Domain.GetSmtpProfiles().Select(p => { return new KeyValueModel<uint>(p.Id.Value, $"{p.Hostname}:{p.Port.GetValueOrDefault(25)}"); }).ToList()
            };

            return Json(response);
        }

        /// <summary>
        /// Uses the profile named by FkSmtpProfile, or the default profile when none is posted, and
        /// sends a fixed HTML and plain-text message to the posted address. Success is reported
        /// only when SendMessage returns a non-null result.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult TestSendMail([FromBody] TestSendEmailModel model)
        {
            var response = CreateResponse();

            if (!ModelState.IsValid)
                response.SetError(this.ModelState);
            else
            {
                var smtpService = RequestContext.GetService<ISmtpService>();
                
                // Custom smtp profile?
                var profile = model.FkSmtpProfile.HasValue ? RequestContext.Smtp(model.FkSmtpProfile.Value) : RequestContext.Smtp();
                
                // Send mail!
                response.Data = smtpService.SendMessage(profile, new SmtpMessageModel()
                {
                    To = new List<string>() { model.Email },
                    Subject = "Testmail on " + DateTime.Now.ToString(),
                    BodyHtml = "<html><body>Hello!</body></html>",
                    BodyPlain = "Hello!"
                });
                response.Succes = response.Data == null ? false : true;
            }

            return Json(response);
        }

        /// <summary>
        /// Always throws; CmsExceptionActionAttribute decides how the failure is answered, and
        /// DebuggerStepThrough keeps the debugger from stepping into the body.
        /// </summary>
        [CmsExceptionActionAttribute]
        [AuthorizationRequired(false)]
        [DebuggerStepThrough]
        public IActionResult Exception()
        {
            throw new Exception("Some exception occured");
        }

        public IActionResult SessionTest()
        {
            return View("~/Portal/Views/CmsTest/SessionTest.cshtml");
        }

        /// <summary>
        /// Saves a SessionTestExpireActivity with the session id and timeout, queues background
        /// work through ICmsMonitorExecutionService, and returns at once with a URL to
        /// AwaitActivity carrying the encrypted activity id. The queued lambdas open their own
        /// service scope and system-account context for saving, and they reload the activity by id
        /// rather than using the instance created here.
        /// </summary>
        [SessionRequestValidator, SessionUpdate, AjaxRequest]
        public IActionResult SessionTestExpire([FromBody] SessionRequestModel model)
        {
            var response = CreateResponse();
            var serviceScope = RequestContext.GetService<IServiceScopeFactory>();
            var activityService = RequestContext.GetService<ICmsActivitiesService>();

            var activity = new SessionTestExpireActivity()
            {
                SessionID = RequestContext.Session.SessionId,
                // Without a configured timeout the session's own default applies.
                Timeout = RequestContext.Settings().SessionTimeout ?? 28800
            };
            // fkActivity is read only after Save; the key and both lambdas depend on that Id.
            activity.Save(RequestContext);
            var fkActivity = activity.Id;

            // FkAccount is left null, so AwaitActivity skips its account check for this key.
            var key = new AwaitActivityKey() { FkActivity = fkActivity };
            RequestContext.GetService<ICmsMonitorExecutionService>().ExecuteAsync(new CmsMonitorExecutionSettings()
            {
                Action = () =>
                {
                    using (var scope = serviceScope.CreateScope())
                    using (var newContext = scope.CreateLocalRequestSystemAccountContext())
                    using (var entityHelper = EntityHelper.Create())
                    {
                        var storedActivity = activityService.FetchById<SessionTestExpireActivity>(fkActivity);
                        // The stored activity always has a Timeout. DateModified is backdated by
                        // the timeout plus 10 seconds; for example, 28800 gives 28810 seconds ago.
                        entityHelper.UpdateDirect(new SessionEntity()
                        {
                            DateModified = DateTime.Now.AddSeconds((storedActivity.Timeout.Value + 10) * -1)
                        },
                           SessionFields.Id == storedActivity.SessionID);

                        // Progress 100 is what a polling AwaitActivity call sees on completion;
                        // the error handler stores -1 together with the message.
                        storedActivity.Progress = 100;
                        storedActivity.Save(newContext);
                    }
                },
                Error = (Exception ex) =>
                {
                    using (var scope = serviceScope.CreateScope())
                    using (var newContext = scope.CreateLocalRequestSystemAccountContext())
                    {
                        var resultError = activityService.FetchById<SessionTestExpireActivity>(fkActivity);
                        resultError.Error = ex.Message;
                        resultError.Progress = -1;
                        resultError.Save(newContext);
                    }
                }
            });
            // The key is encrypted with EncryptedKey before it goes into the query string. The
            // null passed to AwaitActivity only names the target action for Url.Action.
            response.Data = Url.Action<CmsTestController>(c => c.AwaitActivity(null), new { key = RequestContext.EncryptedKey().EncryptObject(key) });
            response.Succes = true;
            return Json(response);
        }

        /// <summary>
        /// Polled by the client with the key from SessionTestExpire. Each failure (missing key,
        /// decryption yielding null, unknown activity, or an account mismatch when the key carries
        /// an account) ends in InvalidRequestException. Otherwise the stored Progress and Error are
        /// returned with Succes true.
        /// </summary>
        [AjaxRequest]
        public IActionResult AwaitActivity([FromQuery]string key)
        {
            // Keys to info is encrypted
            if (string.IsNullOrEmpty(key))
                throw new InvalidRequestException();

            // Decrypt key
            var info = RequestContext.EncryptedKey().DecryptObject<AwaitActivityKey>(key) ?? throw new InvalidRequestException();
            var activityService = RequestContext.GetService<ICmsActivitiesService>();

            // Test request
            var result = activityService.FetchById<SessionTestExpireActivity>(info.FkActivity);
            if (result == null)
                throw new InvalidRequestException();
            // Test result
            if (info.FkAccount.HasValue && info.FkAccount != RequestContext.Account.Id)
                throw new InvalidRequestException();
            // Return result
            var response = new AwaitActivityResponse()
            {
                Data = null,
                Succes = true,
                Progress = result.Progress,
                Error = result.Error
            };
            return Json(response);
        }


        /// <summary>
        /// JsonProperty shortens the serialized names to F and A before encryption; a null
        /// FkAccount disables the account check in AwaitActivity.
        /// </summary>
        public class AwaitActivityKey
        {
            [JsonProperty("F")]
            public uint? FkActivity { get; set; }
            [JsonProperty("A")]
            public uint? FkAccount { get; set; }
        }

        /// <summary>
        /// AwaitActivity fills Progress from the stored activity and leaves State unset.
        /// </summary>
        public class AwaitActivityResponse : VerboseResponseResult
        {
            public int? Progress { get; set; }
            public string State { get; set; }
        }

        /// <summary>
        /// Message type enqueued to the SSE client by CallbackTestsSse, with State set to Started,
        /// Done or Error.
        /// </summary>
        public class CmsClientTaskResult : VerboseResponseResult
        {
            public string State { get; set; }
        }

        /// <summary>
        /// Only validates the posted TestSendEmailModel; no mail is sent, and success means
        /// ModelState was valid.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult SessionTestSend([FromBody] TestSendEmailModel model)
        {
            var response = CreateResponse();

            if (!ModelState.IsValid)
                response.SetError(this.ModelState);
            else
                response.Succes = true;

            return Json(response);
        }

        /// <summary>
        /// Has the ApplicationPartManager populate a ViewsFeature and returns the RelativePath of
        /// each view descriptor found as a JSON array.
        /// </summary>
        public IActionResult GetViews([FromServices]ApplicationPartManager manager)
        {
            var feature = new ViewsFeature();
            manager.PopulateFeature(feature);
            return Json(feature.ViewDescriptors.Select(d => { return d.RelativePath; }));
        }

        /// <summary>
        /// Builds a site description from all action descriptors through ICmsEndpointHelper, then
        /// returns only URLs whose AjaxRequest is not true. A null AjaxRequest counts as non-ajax
        /// and is kept.
        /// </summary>
        public virtual IActionResult GetActions([FromServices]IActionDescriptorCollectionProvider actionDescriptorCollection)
        {
            var model = new SiteDescriptionModel()
            {
                Created = DateTime.Now,
                Version = RequestContext.ApplicationInfo().Commit,
                Urls = new List<SiteDescriptionUrlModel>()
            };
            RequestContext.GetService<ICmsEndpointHelper>().AddFromActionDescriptorCollection(model, actionDescriptorCollection, RequestContext, Url);

            return Json(model.Urls.Where(u => u.AjaxRequest != true).Select(u => u.Url));
        }

        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        public JsonResult TestArticleNews(uint id)
        {
            // Looks up the node by id in the site structure container and returns its articles,
            // selected with WithArchive and the arguments 1 and 10.
            var node = RequestContext.GetService<SiteStructureHelper>().Container().NodeById(id);
            return Json(node.GetListArticles(ListArticleSelection.WithArchive, 1, 10));
        }



        /// <summary>
        /// When the RSS service returns no file, or a file that does not exist on disk, the request
        /// ends in PageNotFoundException. Otherwise the whole file is read into memory and served
        /// as XML with a UTF-8 charset.
        /// </summary>
        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        public IActionResult TestRss()
        {
            var rssService = RequestContext.GetService<ICmsRssFeedService>();
            var fileInfo = rssService.GetOrCreate(RequestContext, true);
            if (fileInfo == null || !fileInfo.Exists)
                throw new PageNotFoundException();

            return new ContentResult()
            {
                Content = System.IO.File.ReadAllText(fileInfo.FullName),
                ContentType = QuaraNo.Common.Mimetypes.Text.Xml + "; charset=utf-8"
            };
        }

        /// <summary>
        /// Adds an external https origin to the ConnectSrc and FormAction sources of this request's
        /// policy before rendering the CSP test view.
        /// </summary>
        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        [PortalNode(Group = CmsPageGroup.Testing, Name = "Csp", Hide = true, Tabgroup = "Testing", Order = 25)]
        public IActionResult Csp()
        {
            // ??= creates each source list only when it is null, so AddDomain on the next line
            // always has an instance to work on.
            RequestContext.ContentSecurityPolicy().ConnectSrc ??= new();
            RequestContext.ContentSecurityPolicy().ConnectSrc.AddDomain("https://www.example-partner.example");
            RequestContext.ContentSecurityPolicy().FormAction ??= new();
            RequestContext.ContentSecurityPolicy().FormAction.AddDomain("https://www.example-partner.example");
            return View("~/Portal/Views/CmsTest/CmsCspTest.cshtml");
        }

        #region Callback tests

        /// <summary>
        /// Same optional tab route and selected-tab handling as CmsElementTest.
        /// </summary>
        [PortalNode(Group = CmsPageGroup.Testing, Name = "Callback", Hide = true, Tabgroup = "Testing", Order = 4)]
        [Route("[controller]/[action]/{tab?}")]
        public IActionResult CallbackTests(string tab)
        {
            ViewData["selected-tab"] = tab;
            return View("~/Portal/Views/CmsTest/CallbackTests.cshtml");
        }

        /// <summary>
        /// Echoes the posted model back as Data when ModelState is valid; a null body ends in
        /// InvalidRequestException.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult CallbackTestsAjax([FromBody] CallbackTestsAjaxModel model)
        {
            if (model == null)
                throw new InvalidRequestException();

            var response = CreateResponse<CallbackTestsAjaxModel>();
            if (!ModelState.IsValid)
                response.SetError(this.ModelState);
            else
            {
                response.Data = model;
                response.Succes = true;
            }

            return Json(response);
        }

        /// <summary>
        /// Like CallbackTestsAjax, but blocks the request thread for 10000 ms before answering, so
        /// the client sees a long-running call.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult CallbackTestsAjaxWithWait([FromBody] CallbackTestsAjaxModel model)
        {
            if (model == null)
                throw new InvalidRequestException();

            var response = CreateResponse<CallbackTestsAjaxModel>();
            if (!ModelState.IsValid)
                response.SetError(this.ModelState);
            else
            {
                Thread.Sleep(10000 /* millisecs 10secs */);
                response.Data = model;
                response.Succes = true;
            }

            return Json(response);
        }

        /// <summary>
        /// Always throws, so the client's callback handling receives an error response.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult CallbackTestsAjaxException([FromBody] CallbackTestsAjaxModel model)
        {
            throw new Exception("Failed!");
        }

        #endregion

        #region Callback tests SSE
        /// <summary>
        /// Streams progress over server-sent events. Validation errors, or a request whose Accept
        /// header lacks an event stream, get an ordinary JSON error instead. Otherwise a background
        /// action sends a Started message, then each of the five messages, then a Done message with
        /// Value suffixed and Moment passed through AddDay(36). Meanwhile this request thread stays
        /// in CreateSignalHandlerAndWaitForMessages.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult CallbackTestsSse([FromBody] CallbackTestsAjaxModel model, CancellationToken cancellation)
        {
            if (model == null)
                throw new InvalidRequestException();

            var isEventStream = HttpContext.Request.HasAcceptTypeEventStream();
            if (!ModelState.IsValid)
            {
                var response = CreateResponse<CallbackTestsAjaxModel>();
                response.SetError(this.ModelState);
                return Json(response);
            }

            if (!isEventStream)
            {
                var response = CreateResponse<CallbackTestsAjaxModel>();
                response.SetError("Can't setup SSE with client");
                return Json(response);
            }

            var messages = new List<string>(new[]
            {
                "Message 1: pending",
                "Message 2: we are processing something",
                "Message 3: takes quite long, doesn't it?",
                "Message 4: Finishing",
                "Message 5: Clearing resources"
            });

            var monitorExecution = RequestContext.GetService<ICmsMonitorExecutionService>();
            // Set only by OnConnected; the background action sends nothing until the client is
            // connected.
            var waitForClient = new ManualResetEvent(false);
            // Set only by cancellation. Without cancellation each loop pass waits the full 5000
            // ms, so the five messages take about 25 seconds. With cancellation the wait ends at
            // once and the next check throws CancelledException.
            var waitNextMessage = new ManualResetEvent(false);
            var client = new SignalHandlerClient()
            {
                OnConnected = () =>
                {
                    waitForClient.Set();
                }
            };
            cancellation.Register(new Action(() => {
                waitNextMessage.Set();
            }));

            monitorExecution.ExecuteAsync(new CmsMonitorExecutionSettings()
            {
                Identifier = "CallbackTestsSse",
                UniqueExecution = false,
                Action = () =>
                {
                    // WaitOne returns false after 10000 ms without a connection, and the exception
                    // goes to the Error handler below.
                    if (!waitForClient.WaitOne(10 * 1000))
                        throw new Exception("Signal client not connected on time");

                    client.Enqueue(new CmsClientTaskResult()
                    {
                        Succes = true,
                        State = "Started",
                        Message = "Handling request"
                    });

                    foreach (var message in messages)
                    {
                        if (cancellation.IsCancellationRequested)
                            throw new CancelledException();

                        waitNextMessage.WaitOne(5000);
                        // Reset right after the wait so the next pass blocks again, unless
                        // cancellation has already been requested.
                        waitNextMessage.Reset();

                        if (cancellation.IsCancellationRequested)
                            throw new CancelledException();

                        client.Enqueue(new CmsClientTaskResult()
                        {
                            Succes = true,
                            State = "Started",
                            Message = message
                        });
                    }

                    client.Enqueue(new CmsClientTaskResult()
                    {
                        Succes = true,
                        State = "Done",
                        Data = new CallbackTestsAjaxModel()
                        {
                            Value = (model.Value ?? string.Empty) + " some extra info",
                            Moment = model.Moment.AddDay(36)
                        }
                    });
                },
                Error = (Exception ex) =>
                {
                    // Logs the failure, then sends an Error message unless the client handle
                    // reports it was cancelled. When Handle is null the comparison is not true, so
                    // the message is still enqueued.
                    Logger?.LogError(ex, ex.Message);
                    if(client.Handle?.Cancelled != true)
                    {
                        client.Enqueue(new CmsClientTaskResult()
                        {
                            Succes = false,
                            State = "Error",
                            Error = ex.Message
                        });
                    }
                }
            });

            // This call starts only after the background work is queued; the 10-second wait for
            // OnConnected in the action covers that gap.
            client.CreateSignalHandlerAndWaitForMessages(this.HttpContext, RequestContext, cancellation);
            return new EmptyResult();
        }

        /// <summary>
        /// Opens a standalone event stream. It throws when the Accept header lacks event-stream and
        /// creates a session when none exists. It then holds the request in the signal handler,
        /// passing the extra object with Test set to true.
        /// </summary>
        public void ConnectSse(CancellationToken cancel)
        {
            if (!HttpContext.Request.HasAcceptTypeEventStream())
                throw new Exception("event-stream not supported");

            if (!RequestContext.HasSession())
                RequestContext.Session.SetSession();

            var client = new SignalHandlerClient();
            client.CreateSignalHandlerAndWaitForMessages(this.HttpContext, RequestContext, cancel, new
            {
                Test = true
            });
        }
        #endregion


        #region Download test

        /// <summary>
        /// Registers an in-memory download of UTF-8 text, using a fixed filename when none is
        /// given. It returns a Redirect URL to Download built from the registered request's Key and
        /// Filename.
        /// </summary>
        [AuthorizationRequired(false)]
        [DebugOrBetaEnvironment]
        public IActionResult DownloadFileTest(string filename)
        {
            var response = new VerboseResponseResult() { Succes = false };

            if (filename == null)
                filename = "20192330+U01.stp";

            var ms = new MemoryStream();
            var data = Encoding.UTF8.GetBytes("Hello world");
            ms.Write(data);
            // The stream is rewound after writing; otherwise reading would start at the end and
            // the download would be empty.
            ms.Position = 0;

            var downloadHelper = RequestContext.GetService<IDownloadRequestHelper>();
            var dlRequest = new MemoryStreamDownload(new NoSessionContainer(), filename, ms);
            downloadHelper.Add(dlRequest);

            response.Redirect = Url.Action<CmsTestController>(c => c.Download(null, null), new { key = dlRequest.Key, filename = dlRequest.Filename});
            response.Succes = true;

            return Json(response);
        }

        /// <summary>
        /// The route takes key and filename as path segments. The download is found with Peek on
        /// the key and passed to DownloadHandler, together with a log line holding the key, the
        /// filename (unknown when null) and the current time.
        /// </summary>
        [AuthorizationRequired(false)]
        [DebugOrBetaEnvironment]
        [HttpGet("[controller]/[action]/{key}/{filename}")]
        public IActionResult Download(string key, string filename)
        {
            Logger.LogInformation($"Download {key} {filename}");
            var log = new StringBuilder().AppendFormat("Downloading {0} ({1}) at {2}", key, filename ?? "unknown", DateTime.Now).AppendLine();

            var downloadHelper = RequestContext.GetService<IDownloadRequestHelper>();
            var dlRequest = downloadHelper.Peek(RequestContext, key);

            return DownloadHandler(dlRequest, log);
        }


        #endregion

        #region Session tests


        /// <summary>
        ///   Test for expired session (using session validator attribute)
        /// </summary>
        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        public IActionResult ExpireSession()
        {
            // Without a session the action answers with a text message instead of failing.
            if (!RequestContext.HasSession())
                return Content("No session available");

            var session = RequestContext.Session;
            var settings = RequestContext.Settings();
            var sessionTimeout = settings.SessionTimeout ?? 28800;
            using (var entityHelper = EntityHelper.Create())// Make sure we don't use EhCache
            {
                // DateModified is set one second beyond the timeout and DateCreated 60 seconds
                // beyond it. For example, with the 28800 fallback they become 28801 and 28860
                // seconds before now. The Content reply echoes the value returned by UpdateDirect.
                var result = entityHelper.UpdateDirect(new SessionEntity() {
                    DateCreated = DateTime.Now.AddSeconds(-1 * sessionTimeout - 60),
                    DateModified = DateTime.Now.AddSeconds(-1 * sessionTimeout - 1)
                }, 
                    SessionFields.Id == session.SessionId);

                return Content($"Session updated? {result}");
            }
        }

        #endregion

        #region Date testing

        /// <summary>
        /// Starts as success and adds an error for each field that differs. dtValue and EmptyDate
        /// must equal fixed dates at midnight, and FilledDate must equal midnight tomorrow in local
        /// time, so any time of day fails. DateTime equality compares ticks only and ignores Kind.
        /// </summary>
        [AjaxRequest, SessionUpdate, SessionRequestValidator]
        public IActionResult ValidateDates([FromBody] CmsElementTestModel model)
        {
            var response = CreateResponse();
            response.Succes = true;

            if (model.dtValue != new DateTime(2020, 12, 21))
                response.SetError("dtValue", "Invalid");

            if (model.EmptyDate != new DateTime(2020, 6, 21))
                response.SetError("EmptyDate", "Invalid");

            if (model.FilledDate != DateTime.Now.Date.AddDays(1))
                response.SetError("FilledDate", "Value is not tomorrow");

            return Json(response);
        }

        #endregion

        [AuthorizationRequired(true)]
        public IActionResult GetAccount()
        {
            // Returns the account, its roles, its authorizations and the admin flag from the same
            // authorization context as JSON.
            var auth = RequestContext.AuthorizationContext();
            return Json(new { account = RequestContext.Account, roles = auth.GetRoles(), authorizations = auth.Authorizations(), admin = RequestContext.IsAdmin() });
        }

        #region iframes and Autoloading

        [AuthorizationRequired(true)]
        public IActionResult IframeTest()
        {
            return View("~/Portal/Views/CmsTest/IframeTest.cshtml");
        }

        /// <summary>
        /// Returns six fixed tree items through Autoload. The second constructor argument refers to
        /// another item's first argument, or is null for roots, giving roots 1 and 4, with 6 nested
        /// under 5, which sits under 4.
        /// </summary>
        [AuthorizationRequired(true)]
        public IActionResult AutoloadTreeData([FromBody]AutoloadModel model)
        {
            var data = new List<AutoloadTreeModel>()
            {
                new AutoloadTreeModel(1, null, "root node"),
                new AutoloadTreeModel(2, 1, "child node from 1"),
                new AutoloadTreeModel(3, 1, "child node from 1"),

                new AutoloadTreeModel(4, null, "second root node"),
                new AutoloadTreeModel(5, 4, "child from second"),
                new AutoloadTreeModel(6, 5, "child from child child from second"),
            };

            return Autoload(data);
        }

        #endregion

        /// <summary>
        /// Runs Maintenance on the MediaHelper file cache and returns its result as JSON. When the
        /// service or its FileCache is null, the result is null and JSON null is returned.
        /// </summary>
        [AuthorizationRequired(CmsAuthorizationRoles.Authenticated)]
        public IActionResult MediaHelperFileCacheMaintenance()
        {
            var helper = RequestContext.GetService<MediaHelper>();
            var result = helper?.FileCache?.Maintenance(RequestContext);

            return Json(result);
        }
    }
}
