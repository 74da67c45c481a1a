using System.IO;
using QuaraNo.Common.Mimetypes;

namespace QuaraNo.Cms.Media
{
    /// <summary>
    /// A file uploaded to the temporary upload folder, waiting for the save that uses it.
    /// </summary>
    public class TemporaryUploadFile
    {
        public string Key { get; set; }

        /// <summary>The name the file had on the client.</summary>
        public string Filename { get; set; }

        public string Mimetype { get; set; }

        public FileType FileType { get; set; }

        public FileInfo TemporaryFile { get; set; }
    }
}
