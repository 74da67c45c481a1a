using System.Collections.Generic;
using QuaraNo.Common.Lucene;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// Search document for one account; the attributes decide how each property is indexed.
    /// </summary>
    public class AccountSearchModel : LuceneScoreModel
    {
        [LuceneIndex(UniqueInResult = true)]
        public uint? AccountID { get; set; }

        /// <summary>
        /// The domains of the account (account_domain); used only to filter results.
        /// </summary>
        [LuceneIndex(Filter = true)]
        public List<uint> FkDomains { get; set; }

        [LuceneIndex(Weight = FieldWeight.Important)]
        public string Name { get; set; }

        [LuceneIndex]
        public string Email { get; set; }
    }
}
