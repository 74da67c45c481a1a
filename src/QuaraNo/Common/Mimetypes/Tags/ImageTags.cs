using SixLabors.ImageSharp;

namespace QuaraNo.Common.Mimetypes.Tags
{
    /// <summary>
    /// Pixel dimensions of an image file.
    /// </summary>
    public class ImageTags
    {
        public int? Width { get; set; }

        public int? Height { get; set; }

        /// <summary>
        /// Reads the dimensions from the file header; null when the format is not recognised or
        /// the file cannot be read.
        /// </summary>
        public static ImageTags Read(FileInfo file)
        {
            try
            {
                var info = SixLabors.ImageSharp.Image.Identify(file.FullName);
                return info == null ? null : new ImageTags { Width = info.Width, Height = info.Height };
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ImageFormatException || ex is NotSupportedException)
            {
                return null;
            }
        }
    }
}
