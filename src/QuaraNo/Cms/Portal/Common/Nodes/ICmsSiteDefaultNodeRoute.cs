namespace QuaraNo.Cms.Portal.Common.Nodes
{
    /// <summary>
    /// The constraint of the start page: it matches the domain's default node.
    /// </summary>
    public interface ICmsSiteDefaultNodeRoute : ICmsSiteNodeRoute
    {
    }
}
