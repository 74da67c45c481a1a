using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace QuaraNo.Cms.Media.FileCache
{
    /// <summary>
    /// The derived files of media (thumbnails), kept in a public cache folder. A file's name
    /// starts with a hash of its source path, so all derivatives of a source can be removed.
    /// </summary>
    public class MediaFileCache
    {
        /// <summary>
        /// Derived files not written or read for this long are removed by Maintenance.
        /// </summary>
        public static readonly TimeSpan MaxAge = TimeSpan.FromDays(30);

        public MediaFileCache(string cachePath, string virtualPath)
        {
            CachePath = cachePath;
            VirtualPath = virtualPath;
        }

        /// <summary>The folder of the cache.</summary>
        public string CachePath { get; }

        /// <summary>The app-relative url of the folder ("~/cache/media").</summary>
        public string VirtualPath { get; }

        public static string SourceKey(FileInfo source)
        {
            var hash = SHA1.HashData(Encoding.UTF8.GetBytes(source.FullName));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// The cache file of a derivative of the source, named by the source and the variant.
        /// </summary>
        public virtual FileInfo CacheFile(FileInfo source, string variant, string extension)
        {
            Directory.CreateDirectory(CachePath);
            return new FileInfo(Path.Combine(CachePath, $"{SourceKey(source)}-{variant}{extension}"));
        }

        public virtual string CacheFileVirtualPath(FileInfo cacheFile)
        {
            return VirtualPath.TrimEnd('/') + "/" + cacheFile.Name;
        }

        /// <summary>
        /// Removes every derivative of the source; returns how many files went.
        /// </summary>
        public virtual int DeleteFromCache(FileInfo source)
        {
            if (source == null || !Directory.Exists(CachePath)) return 0;

            var count = 0;
            foreach (var file in Directory.EnumerateFiles(CachePath, SourceKey(source) + "-*"))
            {
                try
                {
                    File.Delete(file);
                    count++;
                }
                catch (IOException)
                {
                    // In use: it goes in a later maintenance run.
                }
            }

            return count;
        }

        /// <summary>
        /// Removes derivatives older than MaxAge and reports what it did.
        /// </summary>
        public virtual MediaFileCacheMaintenanceResult Maintenance(CmsRequestContext requestContext)
        {
            var result = new MediaFileCacheMaintenanceResult { CachePath = CachePath };
            if (!Directory.Exists(CachePath)) return result;

            var limit = DateTime.Now - MaxAge;
            foreach (var file in new DirectoryInfo(CachePath).EnumerateFiles())
            {
                result.Files++;
                var lastUse = file.LastAccessTime > file.LastWriteTime ? file.LastAccessTime : file.LastWriteTime;
                if (lastUse >= limit) continue;

                try
                {
                    file.Delete();
                    result.Removed++;
                }
                catch (IOException)
                {
                    result.Failed++;
                }
            }

            return result;
        }
    }

    public class MediaFileCacheMaintenanceResult
    {
        public string CachePath { get; set; }

        public int Files { get; set; }

        public int Removed { get; set; }

        public int Failed { get; set; }
    }
}
