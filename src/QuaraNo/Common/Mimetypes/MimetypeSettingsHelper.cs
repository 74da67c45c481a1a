namespace QuaraNo.Common.Mimetypes
{
    /// <summary>
    /// The settings of the mimetype handling, injected into the About view. Registered as a
    /// singleton.
    /// </summary>
    public class MimetypeSettingsHelper
    {
    }
}
