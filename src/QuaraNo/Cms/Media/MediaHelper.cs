/*
 * Maps media records and node files to their place on disk and to app-relative urls. It makes
 * cached thumbnails and inline data-url previews through ImageConversionHelper, and manages
 * uploads that wait in a temporary folder. SaveTemporaryUpload stores an upload as a content file
 * named by a random key plus a key.json file holding its name and mimetype. GetTemporaryUpload
 * rebuilds the upload from both, CreateUploadedFileModel gives the client its view, and
 * DeleteTemporaryUpload removes both files once a save has used them.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media.FileCache;
using QuaraNo.Cms.Nodes;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.Mimetypes;

namespace QuaraNo.Cms.Media
{
    /// <summary>
    /// Where media files live (MediaPath/{node}/{file}), their thumbnails, and the temporary
    /// uploads that a save turns into media.
    /// </summary>
    public class MediaHelper
    {
        public readonly CmsApplicationInfo ApplicationInfo;
        public readonly ImageConversionHelper ImageConversionHelper;
        public readonly MimetypeDetectionHelper MimetypeDetectionHelper;

        public MediaHelper(CmsApplicationInfo applicationInfo, ImageConversionHelper imageConversionHelper, MimetypeDetectionHelper mimetypeDetectionHelper)
        {
            ApplicationInfo = applicationInfo;
            ImageConversionHelper = imageConversionHelper ?? new ImageConversionHelper();
            MimetypeDetectionHelper = mimetypeDetectionHelper ?? new MimetypeDetectionHelper();
            // Cache files are written below PublicCachePath/media and handed out as urls below
            // ~/cache/media.
            FileCache = new MediaFileCache(Path.Combine(applicationInfo.PublicCachePath, "media"), "~/cache/media");
        }

        public MediaFileCache FileCache { get; }

        public virtual FileInfo FileInfo(MediaEntity media)
        {
            return FileInfo(media.FkNode, media.Filename);
        }

        public virtual FileInfo FileInfo(NodeFileModel file)
        {
            return FileInfo(file.FkNode, file.Filename);
        }

        protected virtual FileInfo FileInfo(uint? fkNode, string filename)
        {
            // Nodes without an id share folder 0, and GetFileName keeps only the last segment of
            // the stored name: node 12 with "a/b/photo.jpg" gives MediaPath/12/photo.jpg.
            return new FileInfo(Path.Combine(ApplicationInfo.MediaPath, (fkNode ?? 0).ToString(), Path.GetFileName(filename ?? string.Empty)));
        }

        /// <summary>
        /// The app-relative url of a media file.
        /// </summary>
        public virtual string VirtualPath(MediaEntity media)
        {
            // Uses the same folder and file-name rules as FileInfo, escaped for a url: node 12
            // with "my photo.jpg" gives ~/media/12/my%20photo.jpg.
            return $"~/media/{media.FkNode ?? 0}/{Uri.EscapeDataString(Path.GetFileName(media.Filename ?? string.Empty))}";
        }

        /// <summary>
        /// Forwards to the file cache exactly as DeleteFromCache does.
        /// </summary>
        public virtual void ClearCacheForFile(FileInfo file)
        {
            FileCache.DeleteFromCache(file);
        }

        public virtual void DeleteFromCache(FileInfo file)
        {
            FileCache.DeleteFromCache(file);
        }

        /// <summary>
        /// The app-relative url of a thumbnail of an image, made when it is missing or older
        /// than the image. Null when the file is no readable image.
        /// </summary>
        public virtual string CreateThumbnail(FileInfo file, FileType fileType, ThumbnailScaling scaling, int width, int height)
        {
            // A null or missing file gives null.
            if (file is not { Exists: true }) return null;
            // With no known file type the resize is still tried. A file that isn't an image then
            // fails there and also gives null.
            if (fileType != null && fileType.MediaType != "image") return null;

            // png, gif and webp keep their extension in lower case; everything else, such as .JPEG
            // or .tif, is cached as .jpg.
            var extension = file.Extension.ToLowerInvariant() switch
            {
                ".png" or ".gif" or ".webp" => file.Extension.ToLowerInvariant(),
                _ => ".jpg",
            };

            // The variant name holds size and scaling, so each size of one image is cached apart:
            // width 200 and height 100 give a name starting with 200x100- followed by the scaling
            // in lower case.
            var thumbnail = FileCache.CacheFile(file, $"{width}x{height}-{scaling}".ToLowerInvariant(), extension);
            // Comparing write times gives a replaced image a new thumbnail on its next request.
            if (!thumbnail.Exists || thumbnail.LastWriteTimeUtc < file.LastWriteTimeUtc)
            {
                try
                {
                    ImageConversionHelper.Resize(file, thumbnail, scaling, width, height);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return FileCache.CacheFileVirtualPath(thumbnail);
        }

        /// <summary>
        /// A small data url preview of an image, null for other files.
        /// </summary>
        public virtual string CreateDataUrlThumbnail(FileInfo file, FileType fileType, ThumbnailScaling scaling, int width, int height)
        {
            // Unlike CreateThumbnail, a null file type gives null here.
            if (file is not { Exists: true } || fileType?.MediaType != "image") return null;

            // A random name in the system temp folder keeps concurrent previews apart; the file
            // lives only for this call.
            var preview = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png"));
            try
            {
                ImageConversionHelper.Resize(file, preview, scaling, width, height);
                return "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(preview.FullName));
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Refresh is needed because FileInfo caches Exists from before Resize wrote the
                // file. Deleting in finally removes the file also when resizing or reading failed.
                preview.Refresh();
                if (preview.Exists) preview.Delete();
            }
        }

        #region Temporary uploads

        protected virtual string TemporaryFolder => ApplicationInfo.TemporaryUploadFilePath;

        /// <summary>
        /// Keys are 32 hex characters, so a key never names a path.
        /// </summary>
        protected static bool IsValidKey(string key)
        {
            // A null key fails the pattern too.
            return key is { Length: 32 } && key.All(Uri.IsHexDigit);
        }

        /// <summary>
        /// Stores an uploaded file in the temporary folder under a new key.
        /// </summary>
        public virtual TemporaryUploadFile SaveTemporaryUpload(IFormFile formFile)
        {
            // The folder is created on demand; CreateDirectory does nothing when it already
            // exists.
            Directory.CreateDirectory(TemporaryFolder);

            // The N format gives 32 hex digits, the form IsValidKey accepts.
            var key = Guid.NewGuid().ToString("N");
            var file = new FileInfo(Path.Combine(TemporaryFolder, key));

            using (var stream = file.Create())
            {
                formFile.CopyTo(stream);
            }
            // Refresh so that detection and later Length see the written content, not the state
            // from before the file existed.
            file.Refresh();

            // Only the last segment of the client's name is kept; without a client name, the key
            // is used as the file name.
            var fileName = Path.GetFileName(formFile.FileName ?? key);
            // Detection gets both the content and the name. Its result may be null, which leaves
            // Mimetype null.
            var fileType = MimetypeDetectionHelper.Detect(file, fileName);

            var upload = new TemporaryUploadFile
            {
                Key = key,
                Filename = fileName,
                Mimetype = fileType?.Mimetype,
                FileType = fileType,
                TemporaryFile = file,
            };

            // Only name and mimetype are kept beside the content; the file type is looked up again
            // from the mimetype when the upload is loaded.
            File.WriteAllText(Path.Combine(TemporaryFolder, key + ".json"),
                Newtonsoft.Json.JsonConvert.SerializeObject(new { upload.Filename, upload.Mimetype }));

            return upload;
        }

        /// <summary>
        /// The temporary upload of a key, null when there is none.
        /// </summary>
        public virtual TemporaryUploadFile GetTemporaryUpload(string key)
        {
            // Anything but 32 hex digits is rejected before a client-supplied key reaches
            // Path.Combine.
            if (!IsValidKey(key)) return null;

            var file = new FileInfo(Path.Combine(TemporaryFolder, key));
            var meta = new FileInfo(Path.Combine(TemporaryFolder, key + ".json"));
            // Both the content and its metadata file must exist; an upload whose metadata was
            // never written counts as absent.
            if (!file.Exists || !meta.Exists) return null;

            // The metadata was written as an object with Filename and Mimetype, which
            // UploadedFileModel reads through its properties of the same names.
            var stored = Newtonsoft.Json.JsonConvert.DeserializeObject<UploadedFileModel>(File.ReadAllText(meta.FullName));

            return new TemporaryUploadFile
            {
                Key = key,
                Filename = stored?.Filename,
                Mimetype = stored?.Mimetype,
                FileType = MimetypeDetectionHelper.Find(stored?.Mimetype),
                TemporaryFile = file,
            };
        }

        /// <summary>
        /// Removes a temporary upload once a save has used it.
        /// </summary>
        public virtual void DeleteTemporaryUpload(string key)
        {
            if (!IsValidKey(key)) return;

            // Either file may already be gone, and each is removed only if present, so calling
            // twice is harmless.
            foreach (var path in new[] { Path.Combine(TemporaryFolder, key), Path.Combine(TemporaryFolder, key + ".json") })
            {
                if (File.Exists(path)) File.Delete(path);
            }
        }

        /// <summary>
        /// The client's view of a temporary upload, with a preview for images.
        /// </summary>
        public virtual UploadedFileModel CreateUploadedFileModel(TemporaryUploadFile upload, int thumbnailSize, ThumbnailScaling scaling)
        {
            // Size is null when the upload has no file. The preview is a square of thumbnailSize,
            // and null for files whose type isn't an image.
            return new UploadedFileModel
            {
                TempFileKey = upload.Key,
                Filename = upload.Filename,
                Mimetype = upload.Mimetype,
                Size = upload.TemporaryFile?.Length,
                Thumbnail = CreateDataUrlThumbnail(upload.TemporaryFile, upload.FileType, scaling, thumbnailSize, thumbnailSize),
            };
        }

        #endregion
    }
}
