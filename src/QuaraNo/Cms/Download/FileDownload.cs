/*
 * Offers a file from disk, under the given name or, without one, the file's own name.
 */
using System.IO;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Download
{
    /// <summary>
    /// A file on disk, offered under another name.
    /// </summary>
    public class FileDownload : DownloadRequestBase
    {
        public FileDownload(CmsEntitySession session, FileInfo file, string filename)
            : base(session, filename ?? file?.Name)
        {
            File = file;
        }

        public FileDownload(NoSessionContainer noSession, FileInfo file, string filename)
            : base(noSession, filename ?? file?.Name)
        {
            File = file;
        }

        public FileInfo File { get; }

        public override Stream OpenStream()
        {
            // The file is opened only when the download is fetched, so it must still exist then.
            return File.OpenRead();
        }
    }
}
