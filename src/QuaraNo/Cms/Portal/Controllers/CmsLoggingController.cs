/*
 * Portal pages for Admin and Developer roles that show the task monitor, the application log and
 * recorded activities, plus a cache reset and a test task. Each area pairs a page action that
 * returns a fixed Razor view with an AJAX overview action that feeds the view's autoloading list
 * through Autoload. Log and activity data come from LogViewHelper with the posted filter model,
 * tasks from the monitor logger. DummyTaskActivity gives the monitor something to show by sleeping
 * for a random few seconds.
 */
using QuaraNo.Cms.Threading;
using QuaraNo.Cms.MonitorExecution;
using QuaraNo.Cms.Portal.Logging;
using QuaraNo.Cms.Validation;

using QuaraNo.Cms.Controllers;


using QuaraNo.Common;
using QuaraNo.Common.Threading;

using System;
using System.Threading;

using Microsoft.AspNetCore.Mvc;

using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Account;
using QuaraNo.Common.Validation;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Session;
using QuaraNo.Common.Caching;

namespace QuaraNo.Cms.Portal.Controllers {
    /// <summary>
    /// Every action requires one of these two roles unless it carries its own requirement.
    /// </summary>
    [AuthorizationRequired(CmsAuthorizationRoles.Admin, CmsAuthorizationRoles.Developer)]
    public class CmsLoggingController : PortalControllerBase {

        public readonly LogViewHelper LogViewHelper;
        public readonly ICmsMonitorLogger TaskMonitor;
        public readonly iCmsTaskHelper CmsTaskHelper;
        public const string TabGroup = "Logging";

        public CmsLoggingController(CmsRequestContext requestContest, ICmsMonitorLogger taskMonitor, iCmsTaskHelper cmsTaskHelper, LogViewHelper logViewHelper) : base(requestContest) {
            this.LogViewHelper = logViewHelper;
            this.TaskMonitor = taskMonitor;
            this.CmsTaskHelper = cmsTaskHelper;
        }

        #region Monitor

        /// <summary>
        /// PortalNode places the page in the Logging group under the shared tab group; Order values
        /// 1 to 3 put Log first, Activities second and Tasks third, with Tasks and Activities
        /// marked Hide.
        /// </summary>
        [PortalNode(Name = "Tasks", Order = 3, Hide = true, Icon = FancyButtonIcon.Boardgame, Group = CmsPageGroup.Logging, Tabgroup = TabGroup)]
        public IActionResult Tasks() {
            return View("~/Portal/Views/CmsLogging/Tasks.cshtml");
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public IActionResult TasksOverview([FromBody] AutoloadModel model) {
            // The overview comes straight from the monitor logger, without the posted model being
            // passed to Autoload.
            return Autoload(TaskMonitor.Overview());
        }

        [AjaxRequest]
        public IActionResult TasksDummyRun() {
            VerboseResponseResult result = CreateResponse();
            // Queues the test activity through the task helper so it appears in the monitor; the
            // reply is success once Add returns.
            this.CmsTaskHelper.Add(this.RequestContext, new DummyTaskActivity());
            result.Succes = true;
            return Json(result);
        }

        #endregion

        #region Logging

        [PortalNode(Name = "Log", Order = 1, Icon = FancyButtonIcon.Boardgame, Group = CmsPageGroup.Logging, Tabgroup = TabGroup)]
        public IActionResult Log() {
            return View("~/Portal/Views/CmsLogging/Log.cshtml");
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public IActionResult LogOverview([FromBody] LogAutoloadModel model) {
            // The model carries the list's filter and paging state and is passed to both the
            // helper and Autoload.
            return Autoload(LogViewHelper.Overview(model), model);
        }

        [PortalNode(Name = "Activities", Order = 2, Hide = true, Icon = FancyButtonIcon.ErrorBroken, Group = CmsPageGroup.Logging, Tabgroup = TabGroup)]
        public IActionResult Activities() {
            return View("~/Portal/Views/CmsLogging/Activities.cshtml");
        }

        [AjaxRequest]
        [SessionUpdate]
        [SessionRequestValidator]
        public IActionResult ActivityOverview([FromBody] ActivitiesAutoloadModel model) {
            return Autoload(LogViewHelper.ActivityOverview(model), model);
        }
        #endregion


        /// <summary>
        /// Carries its own Super role requirement on top of the class-level roles.
        /// </summary>
        [AuthorizationRequired(Authentication.CmsAuthorizationRoles.Super)]
        public JsonResult ClearCaches() {
            // The cache service is given the request's service provider so it can rebuild whatever
            // it manages.
            this.RequestContext.GetService<ICacheControlService>().ForceUpdate(this.RequestContext.Services);

            VerboseResponseResult result = CreateResponse();
            result.Succes = true;
            return Json(result);
        }

        [ActivityLabel("DummyTaskActivity")]
        public class DummyTaskActivity : ActivityBase<DummyTaskActivity>, ActivityTask {

            public int? RandomTimeout { get; set; }

            public string TaskID { get; set; }

            public bool ExecuteTask(CmsRequestContext requestContext) {
                // A random value in the 2000–5000 range is kept on the activity, so the recorded
                // task shows how long it ran.
                this.RandomTimeout = requestContext.Random().Int32(2000, 5000);

                // Thread.Sleep takes milliseconds, so the executing thread is blocked for two to
                // five seconds.
                Thread.Sleep(this.RandomTimeout.Value);
                return true;
            }
        }

    }
}
