using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Download;
using QuaraNo.Cms.Media;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Base of the back-office controllers (a signed-in account is needed unless an action or
    /// controller says otherwise): autoload lists, uploads and downloads.
    /// </summary>
    [AuthorizationRequired(true)]
    public abstract class PortalControllerBase : CmsControllerBase, ICmsPortalController
    {
        public PortalControllerBase(CmsRequestContext requestContext)
            : base(requestContext)
        {
        }

        /// <summary>
        /// The JSON answer of an autoload list: the (already paged) items as Data.
        /// </summary>
        [NonAction]
        public virtual IActionResult Autoload<T>(IEnumerable<T> list, iPagerModel pager = null)
        {
            var response = CreateResponse<List<T>>();
            response.Data = list?.ToList() ?? new List<T>();
            response.Succes = true;

            return Json(response);
        }

        /// <summary>
        /// Stores the posted files as temporary uploads (each known to the mimetype table) and
        /// answers them with their key and a preview. Files of another type than
        /// <paramref name="allowedTypes"/> (null: any), or not readable images when
        /// <paramref name="imagesOnly"/>, are refused; at most <paramref name="maxFiles"/> are
        /// taken (null: all).
        /// </summary>
        [NonAction]
        public virtual VerboseResponseResult<List<UploadedFileModel>> GetUploadResult(EntityHelper entityHelper, List<IFormFile> files, IEnumerable<FileType> allowedTypes, int thumbnailSize, ThumbnailScaling scaling, int? maxFiles, bool imagesOnly, IUrlHelper urlHelper)
        {
            var response = CreateResponse<List<UploadedFileModel>>();
            var mediaHelper = RequestContext.GetService<MediaHelper>();
            var mimetypeHelper = RequestContext.GetService<MimetypeHelper>();
            var allowed = allowedTypes?.ToList();
            var result = new List<UploadedFileModel>();

            foreach (var file in (files ?? new List<IFormFile>()).Where(f => f != null && f.Length > 0).Take(maxFiles ?? int.MaxValue))
            {
                var upload = mediaHelper.SaveTemporaryUpload(file);
                var fileType = upload.FileType;
                if ((imagesOnly && (fileType?.MediaType != "image" || !mediaHelper.ImageConversionHelper.CanRead(upload.TemporaryFile))) || (allowed != null && !allowed.Contains(fileType)))
                {
                    upload.TemporaryFile?.Delete();
                    response.SetError(file.FileName, "File type not allowed");
                    continue;
                }

                if (entityHelper != null && fileType != null)
                {
                    mimetypeHelper?.ValidateMimetypeInDB(entityHelper, fileType);
                }
                result.Add(mediaHelper.CreateUploadedFileModel(upload, thumbnailSize, scaling));
            }

            response.Data = result;
            response.Succes = result.Count > 0 && response.Errors == null;
            if (result.Count == 0 && response.Error == null)
            {
                response.Error = "No file received";
            }

            return response;
        }

        /// <summary>
        /// Sends the download, or answers 404 with the log when there is none.
        /// </summary>
        [NonAction]
        public virtual IActionResult DownloadHandler(iDownloadRequest downloadRequest, StringBuilder log)
        {
            if (downloadRequest == null)
            {
                log?.AppendLine("Download not found");
                return NotFound(log?.ToString());
            }

            return File(downloadRequest.OpenStream(), downloadRequest.ContentType ?? "application/octet-stream", downloadRequest.Filename);
        }
    }
}
