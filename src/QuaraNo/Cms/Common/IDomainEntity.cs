namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// The domain a request belongs to. Implemented by the domain entity and by domain projections.
    /// </summary>
    public interface IDomainEntity
    {
        uint Id { get; }
        string Name { get; }
        string Description { get; }
        uint? FkAuthorization { get; }
        uint? FkNodeDefault { get; }
        uint? FkPortalAction { get; }
        uint? FkDefaultDns { get; }
        uint? FkLayoutDefault { get; }
        uint? FkCulture { get; }
        string LoginRedirect { get; }
        string LoginViewOverride { get; }
        string ErrorView { get; }
        bool? CSPEnabled { get; }
        bool? EnableSitemap { get; }
        bool? BlockIncompatible { get; }
    }
}
