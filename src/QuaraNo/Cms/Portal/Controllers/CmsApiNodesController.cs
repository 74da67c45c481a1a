/*
 * Returns the site node structure from SiteStructureHelper.Container() as JSON, either whole or as
 * one of its properties picked by name in the URL.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal.Controllers;

[ApiController]
[AuthorizationRequired(CmsAuthorizationRoles.Backoffice)]
[Route("/api/cms/nodes/[action]")]
public class CmsApiNodesController : Controller
{
    public readonly CmsRequestContext RequestContext;
    public readonly SiteStructureHelper SiteStructureHelper;

    public CmsApiNodesController(CmsRequestContext requestContext, SiteStructureHelper siteStructureHelper)
    {
        RequestContext = requestContext;
        SiteStructureHelper = siteStructureHelper;
    }

    [HttpGet]
    [Route("/api/cms/nodes/[action]/{property?}")]
    public IActionResult Structure(string property)
    {
        NodeContainer nodeContainer = SiteStructureHelper.Container();
        VerboseResponseResult verboseResponseResult = new VerboseResponseResult()
        {
            Data = !string.IsNullOrEmpty(property) ? nodeContainer.GetType().GetProperty(property)?.GetValue(nodeContainer) : nodeContainer,
            Succes = true,
        };

        return Json(verboseResponseResult);
    }
}
