/*
 * Exposes GET /api/cms/indexes/Create for the backoffice, which creates the search index through
 * the request's MutationTracker and answers with a VerboseResponseResult.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.TrackMutations;

namespace QuaraNo.Cms.Portal.Controllers;

[ApiController]
[AuthorizationRequired(CmsAuthorizationRoles.Backoffice)]
[Route("/api/cms/indexes/[action]")]
public class CmsApiIndexesController : Controller
{
    public readonly CmsRequestContext RequestContext;

    public CmsApiIndexesController(CmsRequestContext requestContext)
    {
        RequestContext = requestContext;
    }

    [HttpGet]
    public IActionResult Create()
    {
        var verboseResponseResult = new VerboseResponseResult();

        RequestContext.GetService<MutationTracker<MutationHandlerContainer>>().CreateSearchIndex();
        // Succes is set only after CreateSearchIndex returns, so an exception there never produces
        // this success response.
        verboseResponseResult.Succes = true;

        return Json(verboseResponseResult);
    }
}
