using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Resources;
using QuaraNo.Cms.Session;
using QuaraNo.Common;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.Lucene;
using QuaraNo.Common.Threading;
using QuaraNo.Orm.Entities;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;

namespace QuaraNo.Cms.Portal.Controllers;

/// <summary>
/// Controller for handling CMS error pages.
/// Manages error display and view resolution.
/// </summary>
public class CmsErrorController : CmsControllerBase
{

    #region Fields

    /// <summary>
    /// Entity cache for domain error views.
    /// </summary>
    public readonly EntityCollectionCache<DomainErrorViewsEntity> DomainErrorViewsEntities;

    /// <summary>
    /// Entity cache for node views.
    /// </summary>
    public readonly EntityCollectionCache<NodeViewEntity> NodeViewEntities;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the CmsErrorController class.
    /// </summary>
    /// <param name="requestContext">The CMS request context.</param>
    /// <param name="cacheDomainErrorViewsEntities">Cache for domain error view entities.</param>
    /// <param name="cacheNodeViewEntities">Cache for node view entities.</param>
    public CmsErrorController(
        CmsRequestContext       requestContext,
        EntityCollectionCache<DomainErrorViewsEntity>   cacheDomainErrorViewsEntities,
        EntityCollectionCache<NodeViewEntity> cacheNodeViewEntities) : base(requestContext)
    {
        DomainErrorViewsEntities = cacheDomainErrorViewsEntities;
        NodeViewEntities         = cacheNodeViewEntities;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Displays the incompatible browser/request page with HTTP 406 status.
    /// </summary>
    /// <returns>The incompatible error view.</returns>
    public IActionResult Incompatible()
    {
        CmsViewHelper viewHelper = RequestContext.ViewHelper();
        viewHelper.BodyClass        = null;
        // Error and incompatibility pages must not be cached, tracked, shared or indexed, so every
        // page feature is switched off before rendering.
        viewHelper.DisableCaching   = true;
        viewHelper.DisableTracking  = true;
        viewHelper.DisableSocialMedia = true;
        viewHelper.DisableIndexing  = true;
        // 406 Not Acceptable marks the request as unsupported rather than failed.
        HttpContext.Response.StatusCode = StatusCodes.Status406NotAcceptable;

        return View("~/Portal/Views/CmsError/Incompatible.cshtml");
    }

    /// <summary>
    /// Handles error requests and displays the appropriate error page.
    /// </summary>
    /// <param name="statusCode">Optional HTTP status code (defaults to 500).</param>
    /// <returns>The error view.</returns>
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Handler(int? statusCode = null)
    {
        CmsViewHelper viewHelper = RequestContext.ViewHelper();
        viewHelper.BodyClass        = null;
        viewHelper.DisableCaching   = true;
        viewHelper.DisableTracking  = true;
        viewHelper.DisableSocialMedia = true;
        viewHelper.DisableIndexing  = true;

        // With no exception from the view helper or the exception-handler feature, the request is
        // treated as a missing page, so exception is never null past this line.
        Exception exception = viewHelper.Exception ?? HttpContext.Features.Get<IExceptionHandlerFeature>()?.Error ?? new PageNotFoundException();
        Type? type = exception?.GetType();

        statusCode = statusCode ?? StatusCodes.Status500InternalServerError;
        ViewBag.Exception = exception;
        ViewBag.Error = exception?.Message;
        ViewBag.StackTrace = exception?.StackTrace;

        if (exception is CmsExceptionBase cmsException)
        {
            // A CMS exception's own status code overrides the statusCode argument, falling back to
            // 500 when it carries none.
            statusCode = cmsException.StatusCode ?? StatusCodes.Status500InternalServerError;

            if (cmsException.LocalizationKey is { Length: > 0 })
            {
                ViewBag.Error = RequestContext.StringLocalizer<CmsMessages>()[cmsException.LocalizationKey];
            }
        }

        HttpContext.Response.StatusCode = statusCode.Value;
        // The converted value may be null when the number has no HttpStatusCodes member;
        // GetErrorPathView then skips the per-domain lookup and uses the default error view.
        ViewBag.StatusCode = ConvertValue.To<HttpStatusCodes?>(statusCode);

        string? urlString = viewHelper.RequestedUrl;
        if (urlString is not null && string.IsNullOrEmpty(urlString) == false)
        {
            // System.Uri throws on a relative or malformed string, so RequestedUrl must hold an
            // absolute URL here.
            ViewBag.SourceUrl = new System.Uri(urlString).PathAndQuery;
        }

        // An authorization failure shows the login page only to anonymous visitors; a signed-in
        // account without the right falls through to the normal error view.
        if (type == typeof(NotAuthorizedException) && RequestContext.Account is null)
        {
            SetLayout(RequestContext);
            return View(GetLoginView(RequestContext));
        }
        else if (type == typeof(InvalidSessionException))
        {
            SetLayout(RequestContext);
            return View(GetLoginView(RequestContext));
        }
        else if (type == typeof(SessionExpiredException))
        {
            SetLayout(RequestContext);
            return View(GetLoginView(RequestContext));
        }
        else if (type == typeof(NotSignedInException))
        {
            SetLayout(RequestContext);
            return View(GetLoginView(RequestContext));
        }
        else
        {
            // Guards are ordered so IsAuthorized is reached only with a live session and an
            // account.
            ViewBag.IsAdmin = RequestContext is not null && RequestContext.HasSession() && RequestContext.Account is not null && RequestContext.IsAuthorized(CmsAuthorizationRoles.Admin);

            return View(GetErrorPathView(RequestContext, ViewBag.StatusCode));
        }
    }

    /// <summary>
    /// Gets the domain error views entity for the specified status code.
    /// </summary>
    /// <param name="requestContext">The CMS request context.</param>
    /// <param name="statusCode">The HTTP status code.</param>
    /// <returns>The domain error views entity, or null if not found.</returns>
    protected virtual DomainErrorViewsEntity? GetDomainErrorViewsEntity(CmsRequestContext requestContext, HttpStatusCodes? statusCode)
    {
        // Filters on the RequestContext property, not the requestContext argument, so overrides
        // passing another context still match the current domain.
        return DomainErrorViewsEntities.Collection.FirstOrDefault(e => e.FkDomain == RequestContext.Domain.Id && e.StatusCode == statusCode);
    }

    /// <summary>
    /// Gets the view path for the specified node view ID.
    /// </summary>
    /// <param name="fkNodeView">The node view foreign key.</param>
    /// <returns>The view path, or null if not found.</returns>
    protected virtual string? GetViewPath(uint fkNodeView)
    {
        return NodeViewEntities.Collection.FirstOrDefault(v => v.Id == fkNodeView)?.ViewPath;
    }

    /// <summary>
    /// Gets the error view path for the specified status code.
    /// </summary>
    /// <param name="requestContext">The CMS request context.</param>
    /// <param name="statusCode">The HTTP status code.</param>
    /// <returns>The view path to use for the error page.</returns>
    protected string GetErrorPathView(CmsRequestContext requestContext, HttpStatusCodes? statusCode)
    {
        // Resolution order: the domain's configured node view for this status, then the request
        // context's error view, then the built-in Index view.
        string? viewPath = null;

        if (statusCode.HasValue)
        {
            DomainErrorViewsEntity? viewsEntity = GetDomainErrorViewsEntity(requestContext, statusCode);

            if (viewsEntity is not null)
            {
                if (viewsEntity.FkNodeView.HasValue)
                {
                    uint fkNodeView = viewsEntity.FkNodeView.GetValueOrDefault();
                    string? path = GetViewPath(fkNodeView);

                    // An empty or unresolved view path is ignored so the fallbacks below still
                    // apply.
                    if (path is { Length: > 0 })
                    {
                        viewPath = path;
                    }
                }

                // The layout is applied independently of the view; a configured layout takes
                // effect even when the view falls back to a default.
                if (viewsEntity.FkNodeLayout.HasValue)
                {
                    uint fkNodeLayout = viewsEntity.FkNodeLayout.GetValueOrDefault();
                    string? layoutPath = GetViewPath(fkNodeLayout);
                    if (layoutPath is { Length: > 0 })
                    {
                        requestContext.ViewHelper().Layout = layoutPath;
                    }
                }
            }
        }

        return viewPath ?? requestContext.GetErrorViewPath() ?? "~/Portal/Views/CmsError/Index.cshtml";
    }

    /// <summary>
    /// Gets the login view path.
    /// </summary>
    /// <param name="requestContext">The CMS request context.</param>
    /// <returns>The login view path.</returns>
    protected string GetLoginView(CmsRequestContext requestContext)
    {
        // Runs before the view is chosen so the login page renders with a session in place.
        requestContext.Session.SetSession();

        string? view = DefaultViews.GetLoginOverrideView(requestContext);

        // Both null and empty overrides fall back to the built-in login view.
        if (string.IsNullOrEmpty(view))
        {
            return "~/Portal/Views/Login/Login.cshtml";
        }

        return view;
    }

    /// <summary>
    /// Sets the layout view for the current request context.
    /// </summary>
    /// <param name="requestContext">The CMS request context.</param>
    protected void SetLayout(CmsRequestContext requestContext)
    {
        IDomainEntity? domain = requestContext.Domain;
        // Without a default layout on the domain, the current layout is left unchanged.
        if (domain?.FkLayoutDefault is not null)
        {
            NodeViewEntity? layoutView =
                RequestContext.NodeViewCache()
                    .FirstOrDefault(l => l.Id == domain.FkLayoutDefault && l.ViewType == eNodeViewType.Layout);
            // The layout is set only when the node view entry exists and its file is present, so a
            // stale entry cannot point rendering at a missing layout.
            if (layoutView is not null && layoutView.Exists() == true && requestContext.ValidateViewExists(layoutView.ViewPath) == true)
            {
                RequestContext.ViewHelper().Layout = layoutView.ViewPath;
            }
        }
    }

    #endregion Methods

}
