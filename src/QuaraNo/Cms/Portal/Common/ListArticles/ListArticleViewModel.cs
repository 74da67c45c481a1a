/*
 * Adds nothing to ListArticleModel beyond an explicit public parameterless constructor.
 */
using System.ComponentModel.DataAnnotations;

using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Portal.Common.ListArticles
{
  public class ListArticleViewModel : ListArticleModel
  {
    #region Constructors

    public ListArticleViewModel()
    {
    }
    #endregion
  }
}
