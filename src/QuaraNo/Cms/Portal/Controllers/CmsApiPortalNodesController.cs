/*
 * Serves GET /api/cms/portalnodes/Overview for the backoffice, which returns the NodeContainer
 * held by the injected ICmsPortalNodeService as the Data of a VerboseResponseResult.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common;
using QuaraNo.Orm;

namespace QuaraNo.Cms.Portal.Controllers;

[ApiController]
[AuthorizationRequired(CmsAuthorizationRoles.Backoffice)]
[Route("/api/cms/portalnodes/[action]")]
public class CmsApiPortalNodesController : Controller
{
    public readonly CmsRequestContext RequestContext;
    public readonly ICmsPortalNodeService CmsPortalNodeService;

    public CmsApiPortalNodesController(CmsRequestContext requestContext, ICmsPortalNodeService cmsPortalNodeService)
    {
        RequestContext = requestContext;
        CmsPortalNodeService = cmsPortalNodeService;
    }

    [HttpGet]
    public IActionResult Overview()
    {
        // Data is the service's container as it stands at request time, with no filtering. Succes
        // is always true because nothing in this action reports a failure.
        var verboseResponseResult = new VerboseResponseResult()
        {
            Data = CmsPortalNodeService.NodeContainer,
            Succes = true,
        };

        return Json(verboseResponseResult);
    }
}
