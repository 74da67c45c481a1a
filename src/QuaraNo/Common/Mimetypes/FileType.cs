namespace QuaraNo.Common.Mimetypes
{
    /// <summary>
    /// A mimetype ("image/png") with an optional handler that reads properties ("tags") from a
    /// file of that type. Two FileTypes are equal when their mimetypes are; as a string it is the
    /// mimetype.
    /// </summary>
    public class FileType : IEquatable<FileType>
    {
        private readonly Func<FileInfo, object> _tagHandler;

        public FileType(string mimetype, Func<FileInfo, object> tagHandler = null)
        {
            if (string.IsNullOrWhiteSpace(mimetype)) throw new ArgumentException("Mimetype required", nameof(mimetype));

            Mimetype = mimetype.Trim().ToLowerInvariant();
            _tagHandler = tagHandler;
        }

        public string Mimetype { get; }

        /// <summary>
        /// The part before the slash: "image" for "image/png".
        /// </summary>
        public string MediaType => Mimetype.Split('/')[0];

        public bool HasTagHandler => _tagHandler != null;

        /// <summary>
        /// The properties read from the file by this type's handler (ImageTags for images), or
        /// null when there is no handler or the file cannot be read.
        /// </summary>
        public virtual object GetImageProperties(FileInfo file)
        {
            if (_tagHandler == null || file == null || !file.Exists) return null;
            return _tagHandler(file);
        }

        public static implicit operator string(FileType fileType) => fileType?.Mimetype;

        public override string ToString() => Mimetype;

        public bool Equals(FileType other) => other is not null && other.Mimetype == Mimetype;

        public override bool Equals(object obj) => Equals(obj as FileType);

        public override int GetHashCode() => Mimetype.GetHashCode();
    }
}
