using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// An article of a list, found by its url, placed under its list node for the request. It
    /// takes the profile, domain and authorization of the branch it hangs in.
    /// </summary>
    public class TempArticleNode : DynamicNode
    {
        public TempArticleNode(NodeEntity entity, SiteNode parent)
        {
            Id = entity.Id;
            Url = entity.Url;
            Title = entity.Title;
            TitleMenu = entity.TitleMenu;
            Icon = entity.Icon ?? 0;
            Prio = entity.Prio;
            State = entity.State;
            ContentType = entity.ContentType;
            Culture = entity.Culture;
            ModifiedOn = entity.DateModified;
            AllowIndexing = entity.DontAllowIndexing != true;
            FkView = entity.FkView;
            FkDomain = entity.FkDomain;
            Parent = parent;
        }
    }
}
