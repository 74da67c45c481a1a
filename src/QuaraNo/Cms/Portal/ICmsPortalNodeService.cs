using System;
using System.Collections.Generic;
using System.Reflection;

namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// Builds the portal's pages from the [PortalNode] actions of the portal controllers.
    /// </summary>
    public interface ICmsPortalNodeService
    {
        PortalNodes NodeContainer { get; }

        void RegisterAssembly(Assembly assembly);

        List<Assembly> RegisteredAssemblies();

        List<Type> FindAllControllerBaseTypes();
    }

    /// <summary>
    /// Sets the request's portal page from the attribute of the action that runs.
    /// </summary>
    public interface ICmsPortalNodeMatchRequestService
    {
        void SetMatchRequest(CmsRequestContext requestContext, ICmsPortalNodeAttribute attribute);
    }
}
