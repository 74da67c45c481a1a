using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Lucene;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// Keeps the account search index (name and e-mail address of every account the overview
    /// lists) in step with account mutations and can rebuild it from the accounts.
    /// </summary>
    public class AccountLuceneMutationTracker : DefaultMutationHandler<AccountEntity>, IAccountMutationHandler
    {
        public readonly LuceneModelIndexer<AccountSearchModel> LuceneIndex;

        public readonly CmsAccountHelper CmsAccountHelper;

        public AccountLuceneMutationTracker(LuceneHelper lucene, CmsAccountHelper cmsAccountHelper, MutationLoggerHelper loggerHelper, IServiceScopeFactory serviceScopeFactory) : base(loggerHelper, serviceScopeFactory)
        {
            LuceneIndex = lucene.Get<AccountSearchModel>();
            CmsAccountHelper = cmsAccountHelper;
        }

        /// <summary>
        /// The accounts whose name or e-mail address holds a word of the text, best match first,
        /// limited to the given domains when there are any. The rows themselves are read from the
        /// database, so their state and last access are current.
        /// </summary>
        public virtual IEnumerable<SimpleAccountModel> Query(string text, List<uint> fkDomains)
        {
            var ids = LuceneIndex.QueryIndex(new AccountSearchModel() { Name = text, Email = text, FkDomains = fkDomains })
                .Select(m => m.AccountID.Value).ToList();

            using (var entityHelper = EntityHelper.Create())
            {
                var accounts = entityHelper.FetchCollection<AccountEntity>(AccountFields.Id == ids);
                return ids.Select(id => accounts.FirstOrDefault(a => a.Id == id)).Where(a => a != null)
                    .Select(a => (SimpleAccountModel)CmsAccountHelper.GetAccount(entityHelper, a)).ToList();
            }
        }

        /// <summary>
        /// Accounts of the default origin are left out, as the overview leaves them out.
        /// </summary>
        public override bool RecreateFull(CmsRequestContext requestContext)
        {
            using (var entityHelper = EntityHelper.Create())
            {
                var domains = entityHelper.FetchCollection<AccountDomainEntity>(AccountDomainFields.FkDomain != null)
                    .ToLookup(d => d.FkAccount, d => d.FkDomain.Value);
                LuceneIndex.CreateIndex(entityHelper.FetchCollection<AccountEntity>(AccountFields.Origin != eAccountOrigin.Default)
                    .Select(a => CreateSearchModel(a, domains[a.Id])));
            }
            return true;
        }

        public override bool HandleMutation(CmsRequestContext requestContext, TrackMutationModel mutation)
        {
            // Mutations from other sources are not handled here, so false lets another handler take them.
            if (mutation.FkSource != FkSource)
                return false;

            using (var entityHelper = EntityHelper.Create())
            {
                // A deleted account, or one the overview does not list, has no document.
                var account = mutation.TypeOfMutation == TypeOfMutation.Delete ? null
                    : entityHelper.FetchEntity<AccountEntity>(AccountFields.Id == mutation.FkMutation & AccountFields.Origin != eAccountOrigin.Default);
                if (account == null)
                    LuceneIndex.DeleteFromIndex(new AccountSearchModel() { AccountID = mutation.FkMutation });
                else
                    LuceneIndex.AddOrUpdateDocument(CreateSearchModel(account,
                        entityHelper.FetchListSingleField<uint>(AccountDomainFields.FkDomain, AccountDomainFields.FkAccount == account.Id)));
            }
            return true;
        }

        protected virtual AccountSearchModel CreateSearchModel(AccountEntity account, IEnumerable<uint> fkDomains)
        {
            return new AccountSearchModel()
            {
                AccountID = account.Id,
                Name = account.Name,
                Email = account.Email,
                FkDomains = fkDomains.ToList()
            };
        }
    }
}
