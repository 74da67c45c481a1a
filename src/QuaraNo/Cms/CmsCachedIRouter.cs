using Microsoft.AspNetCore.Routing;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The "default_route" as a classic router, to parse URLs outside a request (filled by
    /// CmsStartupBase.ConfigureRouteCache).
    /// </summary>
    public class CmsCachedIRouter
    {
        public IRouter Router { get; set; }
    }
}
