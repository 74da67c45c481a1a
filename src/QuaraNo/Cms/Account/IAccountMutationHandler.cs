using System.Collections.Generic;
using QuaraNo.Cms.TrackMutations;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// An optional account search kept up to date from account mutations (for example a search
    /// index). Without one, the account overview searches the database.
    /// </summary>
    public interface IAccountMutationHandler : IMutationHandler
    {
        IEnumerable<SimpleAccountModel> Query(string text, List<uint> fkDomains);
    }
}
