using Microsoft.AspNetCore.Routing;

namespace QuaraNo.Cms.Portal.Common.Nodes
{
    /// <summary>
    /// The route constraint of the site-node route ({*url}): it matches when a node is found for
    /// the url and stores it in the route values under "routeNode".
    /// </summary>
    public interface ICmsSiteNodeRoute : IRouteConstraint
    {
    }
}
