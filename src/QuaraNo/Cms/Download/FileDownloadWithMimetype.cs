/*
 * A file download whose content type comes from a FileType.
 */
using System.IO;
using QuaraNo.Cms.Session;
using QuaraNo.Common.Mimetypes;

namespace QuaraNo.Cms.Download
{
    public class FileDownloadWithMimetype : FileDownload
    {
        public FileDownloadWithMimetype(CmsEntitySession session, FileInfo file, string filename)
            : base(session, file, filename)
        {
        }

        public FileDownloadWithMimetype(NoSessionContainer noSession, FileInfo file, string filename)
            : base(noSession, file, filename)
        {
        }

        public FileType Mimetype { get; set; }

        /// <summary>
        /// Falls back to application/octet-stream when no mimetype is set.
        /// </summary>
        public override string ContentType => Mimetype?.Mimetype ?? base.ContentType;
    }
}
