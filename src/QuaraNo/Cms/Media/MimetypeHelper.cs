using QuaraNo.Cms.Entities;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Media
{
    /// <summary>
    /// Mimetypes of stored media: detection of a file's type and the mimetype table rows the media
    /// rows point at. Registered as a singleton.
    /// </summary>
    public class MimetypeHelper
    {
        private static readonly object InsertLock = new();

        public MimetypeHelper(MimetypeDetectionHelper detectionHelper)
        {
            DetectionHelper = detectionHelper;
        }

        public MimetypeDetectionHelper DetectionHelper { get; }

        /// <summary>
        /// The mimetype row for the type, added (in the helper's transaction, when it has one) if
        /// the table has none yet. Null for a null type.
        /// </summary>
        public virtual MimetypeEntity ValidateMimetypeInDB(EntityHelper entityHelper, FileType fileType)
        {
            if (fileType == null) return null;

            lock (InsertLock)
            {
                var entity = entityHelper.FetchEntity<MimetypeEntity>(MimetypeFields.Mimetype == fileType.Mimetype);
                if (entity != null) return entity;

                entity = new MimetypeEntity
                {
                    Mimetype = fileType.Mimetype,
                    Extension = DetectionHelper.Extension(fileType),
                    DateCreated = DateTime.Now,
                    DateModified = DateTime.Now
                };
                if (!entity.Save(entityHelper).OK) throw new Exception($"Failed to save mimetype {fileType.Mimetype}");

                return entity;
            }
        }

        /// <summary>
        /// The FileType for a mimetype string; null for an empty one.
        /// </summary>
        public virtual FileType FindMimetypeItem(string mimetype)
        {
            return MimetypeDetectionHelper.Find(mimetype);
        }

        /// <summary>
        /// The FileType of a file on disk, by content when possible, else by extension; null when
        /// the file does not exist.
        /// </summary>
        public virtual FileType FindMimetype(FileInfo file)
        {
            if (file == null || !file.Exists) return null;
            return DetectionHelper.Detect(file);
        }
    }
}
