namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// An action's portal page description; the key of PortalNodes.NodeByAttribute.
    /// </summary>
    public interface ICmsPortalNodeAttribute
    {
        string Name { get; }

        string Tabgroup { get; }
    }
}
