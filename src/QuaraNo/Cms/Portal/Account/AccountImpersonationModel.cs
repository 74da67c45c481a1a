/*
 * Binds a single required account id; it is nullable so that a missing value fails Required
 * validation instead of binding as zero.
 */
using System.ComponentModel.DataAnnotations;

using QuaraNo.Cms.Account;

namespace QuaraNo.Cms.Portal.Account
{
  public class AccountImpersonationModel
  {
    #region Properties

    [Required]
    public uint? Id { get; set; }
    #endregion Properties
  }
}
