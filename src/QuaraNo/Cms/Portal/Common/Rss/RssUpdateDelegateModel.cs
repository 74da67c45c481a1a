/*
 * Registration for the RSS feed service. Fields join the feed's freshness check for Domain, or for
 * every domain when Domain is null. AppendItems adds channel items only when Domain is set.
 */
using System.Collections.Generic;
using System.Text;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;
using static QuaraNo.Cms.Portal.Common.Rss.RssUpdateDelegateModel;

namespace QuaraNo.Cms.Portal.Common.Rss {
    public class RssUpdateDelegateModel {

        public delegate void AppendItemsDelegate(StringBuilder channel, CmsRequestContext request);

        public AppendItemsDelegate AppendItems;
        public uint? Domain { get; set; }
        public List<iEntityField> Fields { get; set; }
    }
}
