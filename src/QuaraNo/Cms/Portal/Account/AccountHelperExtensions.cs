/*
 * Builds the account overview list, either from an injected IAccountMutationHandler's text search
 * or straight from the database. GetOverview picks the path: when the filter has no query text, or
 * no handler is registered, it falls back to GetOverviewFromDB. The database path runs two
 * queries. The id query applies the domain, activity and text filters, the sort and the pager. The
 * outer projection query is inner-joined to those ids. OverviewSorting names the columns a caller
 * can sort by.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuaraNo.Cms.Account;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Account
{
  public static class AccountHelperExtensions
  {
    #region Enums

    /// <summary>
    /// Each value has its own case in the sort switch of GetOverviewFromDB; Name is also the
    /// fallback when no sort field is given.
    /// </summary>
    public enum OverviewSorting
    {
      Name,
      Email,
      Active,
      Origin,
      DateAccess,
    }
    #endregion Enums

    #region Methods

    public static List<SimpleAccountModel> GetOverview(this CmsAccountHelper cmsAccountHelper, CmsRequestContext requestContext, AccountOverviewAutoloadModel pager)
    {
      // A null pager, a null Filter and an empty Query all count as "no query" and take the
      // database path.
      if (String.IsNullOrEmpty(pager?.Filter?.Query))
        return cmsAccountHelper.GetOverviewFromDB(requestContext, pager);

      var handler = requestContext.GetService<IAccountMutationHandler>();

      if (handler == null)
        return cmsAccountHelper.GetOverviewFromDB(requestContext, pager);

      // Only the query text and domain ids reach the handler; ShowInactive, sort and page settings
      // are not passed to it. Pager can't be null here, because the check above returned early in
      // that case.
      return handler.Query(pager?.Filter?.Query, pager.Filter?.FkDomain).ToList();
    }

    /// <summary>
    /// The inner query idQuery selects the ids for the current page, applying filters, sort and
    /// pager. The outer query then loads the full projected rows for only those ids through an
    /// inner join. Default-origin accounts are excluded in both queries.
    /// </summary>
    public static List<SimpleAccountModel> GetOverviewFromDB(this CmsAccountHelper cmsAccountHelper, CmsRequestContext requestContext, AccountOverviewAutoloadModel pager)
    {
      using (var helper = EntityHelper.Create())
      {
        var projector = EntityProjector<SimpleAccountModel>.CreateFromModel();
        // The left joins can yield one row per domain link of an account, and the grouping
        // collapses those rows back to one per account.
        var query = new QuaraNo.Orm.Query().SetTable(AccountFields.Table)
                                               .AddJoin(AccountFields.Relation.AccountDomain, JoinType.Left)
                                               .AddJoin(AccountDomainFields.Relations.Domain, JoinType.Left)
                                               .AddCondition(AccountFields.Origin != eAccountOrigin.Default)
                                               .AddGroup(AccountFields.Name)
                                               .AddGroupingAndFields(projector);

        // Grouping by Id gives one id per account even when it has several domain links. UsePager
        // limits this query, so only the current page of ids reaches the outer query.
        QuaraNo.Orm.Query idQuery = new QuaraNo.Orm.Query().SetTable(AccountFields.Table)
                                                                 .AddJoin(AccountFields.Relation.AccountDomain, JoinType.Left)
                                                                 .AddJoin(AccountDomainFields.Relations.Domain, JoinType.Left)
                                                                 .AddCondition(AccountFields.Origin != eAccountOrigin.Default)
                                                                 .AddField(AccountFields.Id)
                                                                 .AddGroup(AccountFields.Id)
                                                                 .UsePager(pager);

        // The comparison with false skips the condition when pager or Filter is null, as well as
        // when the domain list is empty.
        if (pager?.Filter?.FkDomain.IsEmpty() == false)
          idQuery.AddCondition(DomainFields.Id == pager.Filter.FkDomain);

        // Both null and false hide inactive accounts; only an explicit true shows them.
        if (pager?.Filter?.ShowInactive != true)
          idQuery.AddCondition(AccountFields.IsActive == true);

        if (!String.IsNullOrEmpty(pager?.Filter?.Query))
        {
          ConditionCollection cc = new ConditionCollection();
          // Each word becomes its own OR-ed pattern on Name, so "ann smi" matches names containing
          // either "ann" or "smi". The whole query, passed through Slim(), can also match the
          // email exactly.
          foreach (string word in pager.Filter.Query.SplitInWords())
          {
            cc.AddWithOr(AccountFields.Name % $"%{word}%");
          }

          idQuery.AddCondition(cc | AccountFields.Email == pager.Filter.Query.Slim());
        }

        // A missing or unrecognised sort field falls back to Name.
        var sortField = pager?.SortFieldAs<OverviewSorting?>() ?? OverviewSorting.Name;

        switch (sortField)
        {
          case OverviewSorting.Active:
            // Each sort column is also added to GROUP BY, because idQuery groups by Id and the
            // database needs the ordered columns grouped too.
            idQuery.AddOrder(AccountFields.IsActive, pager.SortDirection)
                   .AddOrder(AccountFields.Name, pager.SortDirection)
                   .AddGroup(AccountFields.IsActive)
                   .AddGroup(AccountFields.Name);
            break;
          // Email and DateAccess sort on that one column only, with no Name tie-breaker.
          case OverviewSorting.Email:
            idQuery.AddOrder(AccountFields.Email, pager.SortDirection)
                   .AddGroup(AccountFields.Email);
            break;
          case OverviewSorting.Origin:
            idQuery.AddOrder(AccountFields.Origin, pager.SortDirection)
                   .AddOrder(AccountFields.Name, pager.SortDirection)
                   .AddGroup(AccountFields.Origin)
                   .AddGroup(AccountFields.Name);
            break;
          case OverviewSorting.DateAccess:
            idQuery.AddOrder(AccountFields.DateAccess, pager.SortDirection)
                   .AddGroup(AccountFields.DateAccess);
            break;
          case OverviewSorting.Name:
          default:
            idQuery.AddOrder(AccountFields.Name, pager.SortDirection)
                   .AddGroup(AccountFields.Name);
            break;
        }
        // The inner join keeps the outer query to the ids of the current page, so paging happens
        // once, in idQuery.
        query.AddJoin(idQuery, AccountFields.Id.Field, AccountFields.Id.Field, JoinType.Inner);
        // The result is a List built inside the using block, so it is fully loaded before the
        // helper is disposed.
        return projector.Merge(helper, query);
      }
    }
    #endregion Methods
  }
}
