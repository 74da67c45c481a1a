using System.Collections.Concurrent;
using Microsoft.AspNetCore.StaticFiles;

namespace QuaraNo.Common.Mimetypes
{
    /// <summary>
    /// Decides the FileType of a file: by its content through the `file` command when that is
    /// available, by its extension otherwise or when the content gives only a generic type.
    /// Registered as a singleton.
    /// </summary>
    public class MimetypeDetectionHelper
    {
        private static readonly FileExtensionContentTypeProvider ExtensionProvider = new();
        private static readonly ConcurrentDictionary<string, FileType> KnownTypes = CreateKnownTypes();

        // Content results that say nothing more than "some text" or "some bytes".
        private static readonly HashSet<string> GenericTypes = new(StringComparer.OrdinalIgnoreCase)
        {
            "application/octet-stream", "text/plain", "inode/x-empty", "application/x-empty"
        };

        public MimetypeDetectionHelper() : this(new FileCommand())
        {
        }

        public MimetypeDetectionHelper(FileCommand fileCommand)
        {
            FileCommand = fileCommand;
        }

        public FileCommand FileCommand { get; }

        /// <summary>
        /// The FileType of the file; application/octet-stream when nothing is known.
        /// </summary>
        public virtual FileType Detect(FileInfo file, string originalFileName = null)
        {
            var byContent = FileCommand?.Detect(file);
            var byExtension = FromFileName(originalFileName ?? file?.Name);

            if (byContent != null && (!GenericTypes.Contains(byContent) || byExtension == null))
            {
                return Find(byContent);
            }

            return byExtension ?? Application.OctetStream;
        }

        /// <summary>
        /// The FileType belonging to the file name's extension, null when the extension is unknown.
        /// </summary>
        public virtual FileType FromFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return null;
            return ExtensionProvider.TryGetContentType(fileName, out var mimetype) ? Find(mimetype) : null;
        }

        /// <summary>
        /// The usual file extension for the type (".png"), null when none is known.
        /// </summary>
        public virtual string Extension(FileType fileType)
        {
            if (fileType == null) return null;

            var extensions = ExtensionProvider.Mappings
                .Where(m => string.Equals(m.Value, fileType.Mimetype, StringComparison.OrdinalIgnoreCase))
                .Select(m => m.Key)
                .ToList();
            if (extensions.Count == 0) return null;

            // The extension spelled like the subtype (".png" for image/png) is preferred.
            var subtype = "." + fileType.Mimetype.Split('/').Last();
            return extensions.FirstOrDefault(e => string.Equals(e, subtype, StringComparison.OrdinalIgnoreCase)) ?? extensions.OrderBy(e => e.Length).First();
        }

        /// <summary>
        /// The FileType for a mimetype string ("image/png"); the catalog's instance when it has
        /// one, so tag handlers are kept. Null for an empty string.
        /// </summary>
        public static FileType Find(string mimetype)
        {
            if (string.IsNullOrWhiteSpace(mimetype)) return null;

            // Parameters such as "; charset=utf-8" are not part of the type.
            var key = mimetype.Split(';')[0].Trim().ToLowerInvariant();
            if (!key.Contains('/')) return null;

            return KnownTypes.GetOrAdd(key, k => new FileType(k));
        }

        private static ConcurrentDictionary<string, FileType> CreateKnownTypes()
        {
            var known = new ConcurrentDictionary<string, FileType>();
            foreach (var type in Image.List.Append(Text.Xml).Append(Text.Plain).Append(Text.Html).Append(Application.OctetStream))
            {
                known[type.Mimetype] = type;
            }
            // Other spellings of the same types.
            known["image/jpg"] = Image.Jpeg;
            known["image/pjpeg"] = Image.Jpeg;
            known["image/vnd.microsoft.icon"] = Image.Icon;
            known["image/x-ms-bmp"] = Image.Bmp;
            return known;
        }
    }
}
