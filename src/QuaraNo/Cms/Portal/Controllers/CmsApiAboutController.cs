/*
 * Read-only API endpoint that returns the CMS "about" information as JSON to logged-in users,
 * built by CmsAboutService from the request's service container.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using QuaraNo.Cms;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Portal.Controllers
{
    [ApiController]
    [AuthorizationRequired(CmsAuthorizationRoles.Login)]
    [Route("/api/cms/about")]
    public class CmsApiAboutController :Controller
    {
        public readonly CmsRequestContext RequestContext;
        public readonly CmsAboutService AboutService;

        public CmsApiAboutController(CmsAboutService aboutService, CmsRequestContext requestContext)
        {
            this.AboutService = aboutService;
            this.RequestContext = requestContext;
        }

        [HttpGet]
        public IActionResult Index()
        {
            // If no service was injected, the null-conditional call yields null and the response
            // is a JSON null.
            return this.Json(this.AboutService?.About(this.RequestContext.Services));
        }
    }
}
