namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// Events of the portal, one instance for the process.
    /// </summary>
    public class PortalEvents
    {
    }
}
