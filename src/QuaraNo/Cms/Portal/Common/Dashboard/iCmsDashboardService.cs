using System.Collections.Generic;
using QuaraNo.Cms.Authentication;

namespace QuaraNo.Cms.Portal.Common.Dashboard
{
    /// <summary>
    /// The partial views of the portal home page, each shown to the accounts allowed to see it.
    /// </summary>
    public interface iCmsDashboardService
    {
        DashboardRegistration RegisterPartial(string path);

        DashboardRegistration RegisterPartial(string path, CmsAuthorizationRoles role);

        DashboardRegistration RegisterPartial(string path, List<string> authorization);

        List<string> GetDashboardPartialViews(CmsRequestContext requestContext);
    }
}
