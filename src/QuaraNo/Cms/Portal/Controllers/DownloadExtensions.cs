/*
 * Extension methods that turn a file on disk, a memory stream or a serialized object into a
 * pending download for the current session. Each overload checks its input, gets the
 * DownloadRequestHelper from the request context, wraps the content in a download object tied to
 * the session and registers it with Add. The iDownloadRequest that Add returns goes back to the
 * caller.
 */
using System;
using System.IO;
using System.Text;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Download;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Portal.Controllers
{
    public static class DownloadExtensions
    {
        public static iDownloadRequest CreateDownloadRequest(this CmsRequestContextControllerBase controller, FileInfo file, string filename)
        {
            // A file that is null and a file that is missing on disk both raise
            // ArgumentNullException, so callers cannot tell the two cases apart by exception type.
            if (file == null || !file.Exists)
            {
                throw new ArgumentNullException();
            }
            var request = controller.RequestContext;
            return request.GetService<DownloadRequestHelper>()
                .Add(new FileDownload(request.Session, file, filename));
        }

        public static iDownloadRequest CreateDownloadRequest(this CmsControllerBase controller, FileInfo file, string filename)
        {
            if (file == null || !file.Exists)
            {
                throw new ArgumentNullException();
            }
            var request = controller.RequestContext;
            return request.GetService<DownloadRequestHelper>()
                .Add(new FileDownload(request.Session, file, filename));
        }

        public static iDownloadRequest CreateDownloadRequest(this CmsControllerBase controller, FileInfo file, string filename, FileType mimetype)
        {
            if (file == null || !file.Exists)
            {
                throw new ArgumentNullException();
            }
            var request = controller.RequestContext;
            return request.GetService<DownloadRequestHelper>()
                .Add(new FileDownloadWithMimetype(request.Session, file, filename) { Mimetype = mimetype ?? Application.OctetStream });
        }

        public static iDownloadRequest CreateDownloadFileFromModel(this CmsControllerBase controller, object model)
        {
            if (model == null)
            {
                throw new ArgumentNullException();
            }
            var request = controller.RequestContext;
            var helper = request.GetService<DownloadRequestHelper>();
            var stream =new MemoryStream();
            // The writer is created with leaveOpen true so that disposing it flushes the JSON into
            // the stream without closing it; the download still has to read that stream.
            using(var writer =new StreamWriter(stream, Encoding.UTF8, 1024, true))
            {
                writer.Write(Newtonsoft.Json.JsonConvert.SerializeObject(model));
            }
            // The position is rewound to 0 after writing, otherwise a reader would start at the
            // end and get no content.
            stream.Position = 0;
            // The file name is the model's type name plus the current local time as a timestamp,
            // with a .json extension.
            return helper.Add(new MemoryStreamDownload(request.Session, $"{model.GetType().Name}-{DateTime.Now.ToTimestamp()}.json", stream));
        }

        public static iDownloadRequest CreateDownloadRequest(this CmsControllerBase controller, MemoryStream stream, string filename)
        {
            // Only the stream is checked; the filename is passed on as given.
            if (stream == null)
            {
                throw new ArgumentNullException();
            }
            
            var request = controller.RequestContext;
            var helper = request.GetService<DownloadRequestHelper>();
            return helper.Add(new MemoryStreamDownload(request.Session, filename, stream));
        }
    }
}
