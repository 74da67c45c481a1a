using System.Collections.Generic;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// The portal page of a request: its node, the tabs beside it and the page title.
    /// </summary>
    public interface ICmsPortalNodeView
    {
        SiteNode Node { get; set; }

        List<SiteNode> Tabs { get; set; }

        string Title { get; set; }
    }
}
