using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Common;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.IO;
using QuaraNo.Common.Mimetypes.Tags;

namespace QuaraNo.Common.ImageMagick
{
    /// <summary>
    /// Identifies, resizes and crops images with ImageMagick's command-line programs in the folder
    /// Settings.ImageMagickPath: `magick` (ImageMagick 7) when it is there, `convert` otherwise.
    /// The program uses it as its ImageConversionHelper when it is Available.
    /// </summary>
    public class ImageMagickHelper : ImageConversionHelper
    {
        private readonly ILogger logger;

        public ImageMagickHelper(CmsSettingsHelper settings, ILogger<ImageMagickHelper> logger = null)
        {
            Settings = settings;
            this.logger = logger;
            if (string.IsNullOrEmpty(settings?.ImageMagickPath)) return;

            MagickPath = Find("magick");
            ConvertPath = Find("convert");
            MogrifyPath = Find("mogrify");
            if (!Available) logger?.LogWarning("No ImageMagick answers in {Path}; images are converted with ImageSharp", settings.ImageMagickPath);
        }

        public CmsSettingsHelper Settings { get; }

        /// <summary>
        /// Full paths of the programs that answer as ImageMagick; null for one that does not.
        /// </summary>
        public string MagickPath { get; }
        public string ConvertPath { get; }
        public string MogrifyPath { get; }

        public bool UseMagick => MagickPath != null;

        public bool Available => UseMagick || ConvertPath != null;

        /// <summary>
        /// The colour space the images are written in.
        /// </summary>
        public string ColorSpace { get; set; } = "sRGB";

        public override ImageTags Identify(FileInfo file)
        {
            if (file == null || !file.Exists) return null;

            try
            {
                // Only the header of the first frame is read.
                var size = Run(UseMagick ? MagickPath : ConvertPath, "-ping", file.FullName + "[0]", "-format", "%w %h", "info:").Split(' ');
                return size.Length == 2 && int.TryParse(size[0], out var width) && int.TryParse(size[1], out var height)
                    ? new ImageTags { Width = width, Height = height }
                    : null;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is TimeoutException || ex is Win32Exception)
            {
                return null;
            }
        }

        public override ImageTags Resize(FileInfo source, FileInfo destination, ThumbnailScaling scaling, int width, int height)
        {
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(destination);
            if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException(nameof(width), "Width and height must be positive");

            var box = $"{width}x{height}";
            var arguments = new List<string> { source.FullName + "[0]", "-auto-orient", "-colorspace", ColorSpace };
            if (scaling == ThumbnailScaling.Crop)
            {
                arguments.AddRange(new[] { "-resize", box + "^", "-gravity", "center", "-extent", box, "+repage" });
            }
            else
            {
                // Scale never enlarges: an image that already fits is written as it is.
                arguments.AddRange(new[] { "-resize", box + ">" });
            }

            destination.Directory?.Create();
            // Written beside the destination first, so readers never see a half-written file; its
            // extension picks the output format.
            var temporary = Path.Combine(destination.DirectoryName ?? ".", "." + Guid.NewGuid().ToString("N") + destination.Extension);
            arguments.Add(temporary);
            try
            {
                Run(UseMagick ? MagickPath : ConvertPath, arguments.ToArray());
                File.Move(temporary, destination.FullName, true);
            }
            finally
            {
                if (File.Exists(temporary)) File.Delete(temporary);
            }

            destination.Refresh();
            return Identify(destination);
        }

        /// <summary>
        /// The program's full path in the settings' folder when it answers as ImageMagick.
        /// </summary>
        private string Find(string name)
        {
            var path = Path.Combine(Settings.ImageMagickPath, OS.Current == OS.RunningOS.Windows ? name + ".exe" : name);
            try
            {
                return File.Exists(path) && Run(path, "-version").StartsWith("Version: ImageMagick") ? path : null;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is TimeoutException || ex is Win32Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the program and returns its output; throws with its error output when it fails and
        /// a TimeoutException when it runs longer than Settings.ImageMagickTimeout seconds.
        /// </summary>
        private string Run(string program, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(program)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            foreach (var argument in arguments) startInfo.ArgumentList.Add(argument);

            var watch = Stopwatch.StartNew();
            using var process = Process.Start(startInfo) ?? throw new InvalidOperationException(program + " did not start");
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(Settings.ImageMagickTimeout * 1000))
            {
                process.Kill(true);
                throw new TimeoutException($"{program} ran longer than {Settings.ImageMagickTimeout} seconds");
            }

            logger?.LogDebug("{Program} {Arguments}: exit {ExitCode} in {Milliseconds} ms", program, string.Join(" ", arguments), process.ExitCode, watch.ElapsedMilliseconds);
            if (process.ExitCode != 0) throw new InvalidOperationException($"{program}: {error.Result.Trim()}");
            return output.Result;
        }
    }
}
