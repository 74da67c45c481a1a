/*
 * Keeps one icon per domain, a square PNG at a path built from the domain id, plus the domain's
 * IconSet flag. Save takes a temporary upload, checks that it is an image, and resizes it to
 * IconSize on both sides with crop scaling. It then writes the file, clears its cache entries,
 * deletes the upload and marks the domain. Delete removes the file and clears the flag. Both
 * finish by re-reading the domain through GetDomainIconModel on the same entity helper, so the
 * caller gets the stored state. IconFile and IconVirtualPath build the same domain/{id}/icon.png
 * tail and must change together.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media;
using QuaraNo.Common.Imaging;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Domain
{
    /// <summary>
    /// The icon of a domain: a square PNG under MediaPath/domain/{id}/icon.png; the domain's
    /// IconSet says whether it has one.
    /// </summary>
    public class CmsDomainIconService
    {
        /// <summary>
        /// The size of the stored icon, in pixels.
        /// </summary>
        public const int IconSize = 512;

        public readonly CmsApplicationInfo ApplicationInfo;
        public readonly MediaHelper MediaHelper;

        public CmsDomainIconService(CmsApplicationInfo applicationInfo, MediaHelper mediaHelper)
        {
            ApplicationInfo = applicationInfo;
            MediaHelper = mediaHelper;
        }

        public virtual FileInfo IconFile(uint fkDomain)
        {
            // Domain 7 gives MediaPath/domain/7/icon.png.
            return new FileInfo(Path.Combine(ApplicationInfo.MediaPath, "domain", fkDomain.ToString(), "icon.png"));
        }

        public virtual string IconVirtualPath(uint fkDomain)
        {
            return $"~/media/domain/{fkDomain}/icon.png";
        }

        /// <summary>
        /// The domain's icon; Icon is null when the domain has none. Null for an unknown domain.
        /// </summary>
        public virtual DomainIconModel GetDomainIconModel(EntityHelper entityHelper, IUrlHelper urlHelper, uint fkDomain)
        {
            var domain = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == fkDomain);
            if (!domain.Exists()) return null;

            var model = new DomainIconModel { Id = domain.Id };
            var file = IconFile(domain.Id);

            // Both the flag and the file are required. A flag whose file is gone shows no icon.
            if (domain.IconSet == true && file.Exists)
            {
                model.Icon = new UploadedFileModel
                {
                    Filename = file.Name,
                    Mimetype = "image/png",
                    Size = file.Length,
                    // The version keeps browsers from showing a replaced icon from their cache.
                    Thumbnail = urlHelper.Content(IconVirtualPath(domain.Id)) + "?v=" + file.LastWriteTimeUtc.Ticks,
                };
            }

            return model;
        }

        /// <summary>
        /// Makes the uploaded image the domain's icon. Without a new upload nothing changes.
        /// </summary>
        public virtual DomainIconModel Save(CmsRequestContext requestContext, DomainIconModel model)
        {
            using var entityHelper = EntityHelper.Create();

            var domain = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == model.Id);
            // An unknown domain is rejected as an invalid request rather than created.
            if (!domain.Exists()) throw new InvalidRequestException();

            // Without a new upload the stored icon is left alone, and the rest of the incoming
            // model is ignored.
            if (!string.IsNullOrEmpty(model.Icon?.TempFileKey))
            {
                // An unknown or already removed upload key is rejected.
                var upload = MediaHelper.GetTemporaryUpload(model.Icon.TempFileKey) ?? throw new InvalidRequestException();
                if (!MediaHelper.ImageConversionHelper.CanRead(upload.TemporaryFile)) throw new InvalidRequestException("The icon must be an image");

                var file = IconFile(domain.Id);
                // The domain's folder may not exist before its first icon.
                Directory.CreateDirectory(file.DirectoryName);
                MediaHelper.ImageConversionHelper.Resize(upload.TemporaryFile, file, ThumbnailScaling.Crop, IconSize, IconSize);
                // Cache entries are cleared only after the new file is written, so a later request
                // rebuilds them from the new icon.
                MediaHelper.DeleteFromCache(file);
                // The upload is removed only after the icon was written; a failure before this
                // leaves it in place.
                MediaHelper.DeleteTemporaryUpload(upload.Key);

                domain.IconSet = true;
                domain.DateModified = DateTime.Now;
                domain.Save(entityHelper);
            }

            // Re-read so the result has the new file's size and version query.
            return GetDomainIconModel(entityHelper, requestContext.UrlHelper(), domain.Id);
        }

        /// <summary>
        /// Removes the domain's icon.
        /// </summary>
        public virtual DomainIconModel Delete(CmsRequestContext requestContext, DomainIconModel model)
        {
            using var entityHelper = EntityHelper.Create();

            var domain = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == model.Id);
            if (!domain.Exists()) throw new InvalidRequestException();

            var file = IconFile(domain.Id);
            // The cache is cleared even when the file is already gone.
            MediaHelper.DeleteFromCache(file);
            if (file.Exists) file.Delete();

            // Set to null rather than false; GetDomainIconModel only treats true as having an
            // icon.
            domain.IconSet = null;
            // Saved only when the flag actually changed, so deleting a missing icon leaves
            // DateModified as it was.
            if (domain.IsDirty)
            {
                domain.DateModified = DateTime.Now;
                domain.Save(entityHelper);
            }

            return GetDomainIconModel(entityHelper, requestContext.UrlHelper(), domain.Id);
        }
    }
}
