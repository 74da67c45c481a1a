using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Portal.Common.Rss;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Tracked links: a feed links its articles through Track, which sends the visitor on.
    /// </summary>
    public class SeoController : CmsRequestContextControllerBase
    {
        public SeoController(CmsRequestContext requestContext) : base(requestContext)
        {
        }

        /// <summary>
        /// Redirects to the url of a tracked link; t is its encrypted key. An unknown or altered
        /// key is not found.
        /// </summary>
        [HttpGet]
        [AuthorizationRequired(false)]
        public virtual IActionResult Track(string t)
        {
            var key = string.IsNullOrEmpty(t) ? null : RequestContext.TryDecrypt<TrackExternalUrlShortModel>(t);
            if (key?.I == null) throw new PageNotFoundException();

            using var entityHelper = EntityHelper.Create();
            var trackUrl = entityHelper.FetchEntity<CmsTrackUrlsEntity>(CmsTrackUrlsFields.Id == key.I.Value);

            if (!trackUrl.Exists() || trackUrl.Random != key.R || (int?)trackUrl.Source != key.T || string.IsNullOrEmpty(trackUrl.Url))
                throw new PageNotFoundException();

            var url = trackUrl.Url;
            if (url.StartsWith("~/")) url = Url.Content(url);

            return Redirect(url);
        }
    }
}
