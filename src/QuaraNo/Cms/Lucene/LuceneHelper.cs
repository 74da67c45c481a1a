using System;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Common;
using QuaraNo.Common.Lucene;

namespace QuaraNo.Cms.Lucene
{
    /// <summary>
    /// One index per search model type, each in its own folder under the private storage path
    /// (App_Data/lucene/&lt;type name&gt;). Lucene allows one writer per folder, so the indexers are
    /// kept for the life of the program.
    /// </summary>
    public class LuceneHelper : IDisposable
    {
        protected readonly string RootPath;
        protected readonly ILoggerFactory LoggerFactory;
        private readonly ConcurrentDictionary<Type, object> indexers = new ConcurrentDictionary<Type, object>();

        public LuceneHelper(CmsApplicationInfo applicationInfo, ILoggerFactory loggerFactory)
            : this(Path.Combine(applicationInfo.PrivateStoragePath, "lucene"), loggerFactory)
        {
        }

        public LuceneHelper(string rootPath, ILoggerFactory loggerFactory)
        {
            RootPath = rootPath;
            LoggerFactory = loggerFactory;
        }

        public virtual LuceneModelIndexer<T> Get<T>() where T : LuceneScoreModel, new()
        {
            return (LuceneModelIndexer<T>)indexers.GetOrAdd(typeof(T), t =>
                new LuceneModelIndexer<T>(Path.Combine(RootPath, t.Name), LoggerFactory?.CreateLogger<LuceneModelIndexer<T>>()));
        }

        public void Dispose()
        {
            foreach (var indexer in indexers.Values)
                (indexer as IDisposable)?.Dispose();
            indexers.Clear();
        }
    }
}
