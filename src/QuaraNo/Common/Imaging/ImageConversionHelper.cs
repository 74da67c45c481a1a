using QuaraNo.Common.Mimetypes.Tags;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace QuaraNo.Common.Imaging
{
    /// <summary>
    /// Resizes and crops images (thumbnails, avatars, domain icons) with ImageSharp. Registered as
    /// a singleton.
    /// </summary>
    public class ImageConversionHelper
    {
        /// <summary>
        /// True when the file is an image this helper can read.
        /// </summary>
        public virtual bool CanRead(FileInfo file)
        {
            return Identify(file) != null;
        }

        /// <summary>
        /// The image's pixel dimensions, or null when the file is not a readable image.
        /// </summary>
        public virtual ImageTags Identify(FileInfo file)
        {
            if (file == null || !file.Exists) return null;
            return ImageTags.Read(file);
        }

        /// <summary>
        /// Writes <paramref name="source"/> fitted into width x height to
        /// <paramref name="destination"/>, whose extension (.png, .jpg, .gif, .webp ...) picks the
        /// output format. The image is turned upright from its EXIF orientation first. Returns the
        /// size written; throws when the source is not a readable image.
        /// </summary>
        public virtual ImageTags Resize(FileInfo source, FileInfo destination, ThumbnailScaling scaling, int width, int height)
        {
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(destination);
            if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException(nameof(width), "Width and height must be positive");

            using var image = SixLabors.ImageSharp.Image.Load(source.FullName);
            image.Mutate(x => x.AutoOrient());

            // Scale never enlarges: an image that already fits is written as it is.
            var fits = image.Width <= width && image.Height <= height;
            if (scaling == ThumbnailScaling.Crop || !fits)
            {
                image.Mutate(x => x.Resize(new ResizeOptions
                {
                    Size = new Size(width, height),
                    Mode = scaling == ThumbnailScaling.Crop ? ResizeMode.Crop : ResizeMode.Max,
                    Position = AnchorPositionMode.Center
                }));
            }

            destination.Directory?.Create();
            // Written beside the destination first, so readers never see a half-written file.
            var temporary = Path.Combine(destination.DirectoryName ?? ".", "." + Guid.NewGuid().ToString("N") + destination.Extension);
            try
            {
                image.Save(temporary);
                File.Move(temporary, destination.FullName, true);
            }
            finally
            {
                if (File.Exists(temporary)) File.Delete(temporary);
            }

            destination.Refresh();
            return new ImageTags { Width = image.Width, Height = image.Height };
        }
    }
}
