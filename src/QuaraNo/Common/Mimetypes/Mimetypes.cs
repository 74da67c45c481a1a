/*
 * Declares known MIME types as shared FileType instances, grouped by their top-level type, for
 * code that matches or labels files by content type.
 */
using QuaraNo.Common.Mimetypes.Tags;

namespace QuaraNo.Common.Mimetypes
{
    public static class Text
    {
        public static readonly FileType Xml = new("text/xml");
        public static readonly FileType Plain = new("text/plain");
        public static readonly FileType Html = new("text/html");
    }

    public static class Application
    {
        public static readonly FileType OctetStream = new("application/octet-stream");
    }

    public static class Image
    {
        // Formats the imaging library reads carry the dimension handler.
        public static readonly FileType Jpeg = new("image/jpeg", ImageTags.Read);
        public static readonly FileType Png = new("image/png", ImageTags.Read);
        public static readonly FileType Gif = new("image/gif", ImageTags.Read);
        public static readonly FileType Bmp = new("image/bmp", ImageTags.Read);
        public static readonly FileType Webp = new("image/webp", ImageTags.Read);
        public static readonly FileType Tiff = new("image/tiff", ImageTags.Read);
        /// <summary>
        /// SVG and icons are created without the ImageTags.Read handler.
        /// </summary>
        public static readonly FileType Svg = new("image/svg+xml");
        public static readonly FileType Icon = new("image/x-icon");

        /// <summary>
        /// The image types known here.
        /// </summary>
        public static readonly IReadOnlyList<FileType> List = new[] { Jpeg, Png, Gif, Bmp, Webp, Tiff, Svg, Icon };
    }
}
