namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Marks a controller whose [PortalNode] actions make up the portal navigation.
    /// </summary>
    public interface ICmsPortalController
    {
    }
}
