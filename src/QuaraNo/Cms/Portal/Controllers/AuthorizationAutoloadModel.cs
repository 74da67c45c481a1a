/*
 * Defines a filter holding an optional authorization type, and an AutoloadModel specialized to
 * that filter type.
 */
using QuaraNo.Cms;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Portal.Controllers
{
  public class AuthorizationAutoloadFilterModel
  {
    public virtual AuthorizationType? Type { get; set; }
  }

  public class AuthorizationAutoloadModel : AutoloadModel<AuthorizationAutoloadFilterModel>
  {
    public AuthorizationAutoloadModel() { }
  }
}
