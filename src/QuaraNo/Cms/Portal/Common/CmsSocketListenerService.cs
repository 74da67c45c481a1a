namespace QuaraNo.Cms.Portal.Common
{
    /// <summary>
    /// Registered on macOS and Windows only; nothing resolves it in the present code.
    /// </summary>
    public class CmsSocketListenerService
    {
    }
}
