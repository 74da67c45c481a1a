/*
 * Pager model for the account overview. Its AccountFilter carries the show-inactive flag, the
 * domain id list and the free-text query that GetOverview and GetOverviewFromDB read.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Portal.Account
{
  public class AccountOverviewAutoloadModel : AutoloadModel<AccountOverviewAutoloadModel.AccountFilter>
  {
    #region Types

    public class AccountFilter
    {
      #region Properties

      [Display(Name = "Show inactive")]
      public bool? ShowInactive { get; set; }
      public List<uint> FkDomain { get; set; }
      public string Query { get; set; }
      #endregion Properties
    }
    #endregion Types
  }
}
