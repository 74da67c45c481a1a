using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Media;
using QuaraNo.Common.Imaging;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Uploads to the temporary folder: the file waits there for the save that uses it (its
    /// TempFileKey), with a preview for images.
    /// </summary>
    [AuthorizationRequired(true)]
    public class UploadController : CmsRequestContextControllerBase
    {
        public readonly MediaHelper MediaHelper;

        public UploadController(CmsRequestContext requestContext, MediaHelper mediaHelper) : base(requestContext)
        {
            MediaHelper = mediaHelper;
        }

        /// <summary>
        /// Stores the posted files; Data lists them in the order posted.
        /// </summary>
        [DisableRequestSizeLimit]
        public virtual JsonResult UploadTempFile(List<IFormFile> FileUpload)
        {
            var response = CreateResponse<List<UploadedFileModel>>();
            var files = FileUpload?.Count > 0 ? FileUpload : Request.HasFormContentType ? Request.Form.Files.ToList() : new List<IFormFile>();
            var thumbnailSize = RequestContext.Settings().TemporaryUploadThumbnailSize;

            response.Data = files
                .Where(f => f != null && f.Length > 0)
                .Select(f => MediaHelper.CreateUploadedFileModel(MediaHelper.SaveTemporaryUpload(f), thumbnailSize, ThumbnailScaling.Scale))
                .ToList();
            response.Succes = response.Data.Count > 0;
            if (!response.Succes) response.Error = "No file received";

            return Json(response);
        }
    }
}
