namespace QuaraNo.Cms.Media
{
    /// <summary>
    /// A file as the client sees it after an upload, and sends it back on save: TempFileKey
    /// names the temporary upload; Thumbnail is a url (or data url) of its preview.
    /// </summary>
    public class UploadedFileModel
    {
        public string TempFileKey { get; set; }

        public string Filename { get; set; }

        public string Mimetype { get; set; }

        public long? Size { get; set; }

        public string Thumbnail { get; set; }
    }
}
