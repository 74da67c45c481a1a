using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Nodes
{
    /// <summary>
    /// A file of a node (media row). A new file carries the key of its temporary upload.
    /// </summary>
    public class NodeFileModel
    {
        [EntityProjector(true)]
        [MediaField(MediaFieldIndex.Id)]
        public uint? Id { get; set; }

        [MediaField(MediaFieldIndex.FkNode)]
        public uint? FkNode { get; set; }

        [MediaField(MediaFieldIndex.Filename)]
        public string Filename { get; set; }

        [MediaField(MediaFieldIndex.Title)]
        public string Title { get; set; }

        [MediaField(MediaFieldIndex.Description)]
        public string Description { get; set; }

        [MediaField(MediaFieldIndex.Url)]
        public string Url { get; set; }

        [MediaField(MediaFieldIndex.ThumbnailGravity)]
        public eThumbnailGravity? Gravity { get; set; }

        [MediaField(MediaFieldIndex.Hidden)]
        public bool? Hidden { get; set; }

        [MediaField(MediaFieldIndex.Failed)]
        public int? Failed { get; set; }

        [MediaField(MediaFieldIndex.ImageWidth)]
        public int? ImageWidth { get; set; }

        [MediaField(MediaFieldIndex.ImageHeight)]
        public int? ImageHeight { get; set; }

        [MimetypeField(MimetypeFieldIndex.Mimetype)]
        public string Mimetype { get; set; }

        public bool? IsDefault { get; set; }

        public string Thumbnail { get; set; }

        /// <summary>
        /// Key of the temporary upload (UploadController.UploadTempFile) of a new file.
        /// </summary>
        public string TempFileKey { get; set; }

        /// <summary>
        /// The temporary upload behind TempFileKey, null when it does not exist (any more).
        /// </summary>
        public virtual TemporaryUploadFile GetTemporaryUpload(CmsRequestContext requestContext)
        {
            return requestContext.GetService<MediaHelper>()?.GetTemporaryUpload(TempFileKey);
        }
    }
}
