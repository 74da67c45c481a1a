using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Activities
{
    /// <summary>
    /// The stored state every activity shares, whatever its own type.
    /// </summary>
    public interface IActivity
    {
        uint? Id { get; set; }
        short? Progress { get; set; }
        string Error { get; set; }
        string Label { get; }

        bool Save(CmsRequestContext requestContext);
        bool Save(EntityHelper entityHelper, CmsRequestContext requestContext);
    }
}
