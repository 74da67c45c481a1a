/*
 * Plain settable holder for a site node, its list of tab nodes and a title, implementing
 * ICmsPortalNodeView; every member is virtual.
 */
using System.Collections.Generic;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal.Common.PortalHelper
{
    public class CmsPortalNodeViewHelper : ICmsPortalNodeView
    {
        public virtual SiteNode Node { 
            get;
            set; }

        public virtual List<SiteNode> Tabs { 
            get;
            set;
        }

        public virtual string Title
        {
            get;
            set;
        }

      
    }
}
