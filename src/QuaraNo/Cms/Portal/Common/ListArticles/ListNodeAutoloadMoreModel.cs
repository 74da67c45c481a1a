/*
 * Autoload pager model extended with a domain and an optional node id.
 */
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Portal.Common.ListArticles
{
    public class ListNodeAutoloadMoreModel : AutoloadModel
    {
        #region Properties

        public IDomainEntity Domain { get; set; }
        public uint? FkNode { get; set; }
        #endregion Properties
    }
}
