using QuaraNo.Cms.Media;

namespace QuaraNo.Cms.Domain
{
    /// <summary>
    /// The icon of a domain. Icon is the stored icon, or after an upload the temporary file the
    /// save turns into the icon.
    /// </summary>
    public class DomainIconModel
    {
        public uint? Id { get; set; }

        public UploadedFileModel Icon { get; set; }
    }
}
