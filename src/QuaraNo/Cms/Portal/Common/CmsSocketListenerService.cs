namespace QuaraNo.Cms.Portal.Common
{
    /// <summary>
    /// Registered on macOS and Windows only; nothing resolves it.
    /// </summary>
    public class CmsSocketListenerService
    {
    }
}
