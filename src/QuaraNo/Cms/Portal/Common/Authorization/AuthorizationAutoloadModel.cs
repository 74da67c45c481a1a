/*
 * Pager model for authorization lists whose filter carries an optional AuthorizationType. Type is
 * virtual, so derived filters can override it.
 */
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Portal.Common.Authorization
{
  public class AuthorizationAutoloadFilterModel
  {
    #region Properties

    public virtual AuthorizationType? Type { get; set; }
    #endregion Properties
  }

  public class AuthorizationAutoloadModel : AutoloadModel<AuthorizationAutoloadFilterModel>
  {
  }
}
