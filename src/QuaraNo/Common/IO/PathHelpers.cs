namespace QuaraNo.Common.IO
{
    public static class PathHelpers
    {
        /// <summary>
        /// Joins the parts into one full path with the platform's separator; separators inside a
        /// part ("Asset/script") are converted too.
        /// </summary>
        public static string Normalize(params string[] parts)
        {
            var cleaned = (parts ?? Array.Empty<string>())
                .Where(p => !string.IsNullOrEmpty(p))
                .Select((p, i) => i == 0 ? ToPlatform(p) : ToPlatform(p).TrimStart(Path.DirectorySeparatorChar))
                .ToArray();

            if (cleaned.Length == 0) return null;

            return Path.GetFullPath(Path.Combine(cleaned));
        }

        /// <summary>
        /// True when the directory exists; it is not created.
        /// </summary>
        public static bool DirectoryExists(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>
        /// The file <paramref name="fileName"/> inside <paramref name="directory"/>. Only the name
        /// part of fileName is used, so it cannot point outside the directory.
        /// </summary>
        public static FileInfo FileInfo(string directory, string fileName)
        {
            var name = Path.GetFileName(ToPlatform(fileName ?? ""));
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("No file name given", nameof(fileName));

            return new FileInfo(Path.Combine(Normalize(directory), name));
        }

        private static string ToPlatform(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
