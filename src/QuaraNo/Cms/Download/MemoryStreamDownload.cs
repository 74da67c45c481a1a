/*
 * Offers bytes taken from a MemoryStream at creation, from the stream's position to its end. Later
 * changes to the stream don't affect the download.
 */
using System.IO;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Download
{
    /// <summary>
    /// Content in memory: what the stream holds from its position at creation onwards.
    /// </summary>
    public class MemoryStreamDownload : DownloadRequestBase
    {
        private readonly byte[] content;

        public MemoryStreamDownload(CmsEntitySession session, string filename, MemoryStream stream)
            : base(session, filename)
        {
            content = Read(stream);
        }

        public MemoryStreamDownload(NoSessionContainer noSession, string filename, MemoryStream stream)
            : base(noSession, filename)
        {
            content = Read(stream);
        }

        private static byte[] Read(MemoryStream stream)
        {
            if (stream == null)
                return new byte[0];
            // With Length 100 and Position 40, the 60 bytes from offset 40 are copied.
            var rest = new byte[stream.Length - stream.Position];
            System.Array.Copy(stream.GetBuffer(), stream.Position, rest, 0, rest.Length);
            return rest;
        }

        public override Stream OpenStream()
        {
            // A new read-only stream each time, so every fetch starts at the first byte.
            return new MemoryStream(content, false);
        }
    }
}
