/*
 * Collects dashboard partial view paths, each registered with an optional role or list of
 * authorization names, and returns the paths the current request may see. Paths come back in
 * registration order. Registrations live in this instance's list, so they last as long as the
 * service does.
 */
using System.Collections.Generic;
using System.Linq;

using QuaraNo.Cms.Authentication;

using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Portal.Common.Dashboard
{
  public class CmsDashboardService : iCmsDashboardService
  {
    /// <summary>
    /// Entries are appended without any duplicate check, so registering the same path twice lists
    /// it twice.
    /// </summary>
    protected virtual List<DashboardRegistration> _DashboardPartials { get; set; } = new List<DashboardRegistration>();

    public DashboardRegistration RegisterPartial(string path)
    {
      var registration = new DashboardRegistration
      {
        ViewPath = path,
      };

      _DashboardPartials.Add(registration);

      return registration;
    }

    public virtual DashboardRegistration RegisterPartial(string path, CmsAuthorizationRoles role)
    {
      var registration = new DashboardRegistration
      {
        ViewPath = path,
        Role = role,
      };

      _DashboardPartials.Add(registration);

      return registration;
    }

    public virtual DashboardRegistration RegisterPartial(string path, List<string> authorization)
    {
      var registration = new DashboardRegistration
      {
        ViewPath = path,
        Authorizations = authorization,
      };

      _DashboardPartials.Add(registration);

      return registration;
    }

    /// <summary>
    /// A registration with neither a role nor any authorizations is shown to everyone. Otherwise it
    /// is shown when the request has the role or any one of the listed authorizations. For example,
    /// with Role = Admin and Authorizations = ["x"], a non-admin holding "x" still sees it.
    /// </summary>
    public virtual List<string> GetDashboardPartialViews(CmsRequestContext requestContext)
    {
      return _DashboardPartials.Where((d) =>
      {
        if (d.Role != null || d.Authorizations?.Any() == true)
        {
          if (!(d.Role != null && requestContext.IsAuthorized(d.Role.Value)))
            return d.Authorizations?.Any() == true && d.Authorizations.Any((a) => requestContext.IsAuthorized(a));
        }

        return true;
      }).Select((d) => d.ViewPath).ToList();
    }
  }

  public class DashboardRegistration
  {
    public string ViewPath { get; set; }
    public CmsAuthorizationRoles? Role { get; set; }
    public List<string> Authorizations { get; set; }
  }
}
