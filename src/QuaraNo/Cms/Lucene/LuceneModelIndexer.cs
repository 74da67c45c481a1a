using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Microsoft.Extensions.Logging;
using QuaraNo.Common.Lucene;

namespace QuaraNo.Cms.Lucene
{
    /// <summary>
    /// Keeps the documents of one search model type: each [LuceneIndex] property is a field, the
    /// UniqueInResult property the document key.
    /// </summary>
    public class LuceneModelIndexer<T> : IDisposable where T : LuceneScoreModel, new()
    {
        /// <summary>
        /// The analyzer and the query parser are both built with this version and the same
        /// analyzer, so text is split into terms the same way when indexed and when searched.
        /// </summary>
        public const LuceneVersion Version = LuceneVersion.LUCENE_48;

        /// <summary>
        /// Hits read per query.
        /// </summary>
        public int MaxResults { get; set; } = 100;

        protected readonly ILogger Logger;
        protected readonly StandardAnalyzer Analyzer;
        protected readonly FSDirectory Directory;
        /// <summary>
        /// Public instance properties carrying LuceneIndexAttribute, in reflection order.
        /// Properties without the attribute are neither written nor read back.
        /// </summary>
        protected readonly List<(PropertyInfo Property, LuceneIndexAttribute Index)> Fields;
        /// <summary>
        /// The property whose exact stored value identifies a document. Updates, deletes and the
        /// removal of duplicate hits all match on its name as field.
        /// </summary>
        protected readonly PropertyInfo KeyProperty;
        /// <summary>
        /// Guards creation and replacement of writer and every write sequence. Monitor locks are
        /// reentrant, so CreateIndex can hold it while it reads Writer.
        /// </summary>
        private readonly object writeLock = new object();
        private IndexWriter writer;

        public LuceneModelIndexer(string path, ILogger logger)
        {
            Logger = logger;
            System.IO.Directory.CreateDirectory(path);
            Directory = FSDirectory.Open(new DirectoryInfo(path));
            Analyzer = new StandardAnalyzer(Version);
            Fields = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (p, p.GetCustomAttribute<LuceneIndexAttribute>()))
                .Where(f => f.Item2 != null)
                .ToList();
            // The first marked property with UniqueInResult wins. A model type without one can't
            // be keyed at all, so construction fails at once.
            KeyProperty = Fields.Where(f => f.Index.UniqueInResult).Select(f => f.Property).FirstOrDefault()
                ?? throw new InvalidOperationException($"{typeof(T).Name} has no [LuceneIndex(UniqueInResult = true)] property");
        }

        /// <summary>
        /// The writer, opened on first use (the folder's lock is taken then, not at start).
        /// </summary>
        protected IndexWriter Writer
        {
            get
            {
                lock (writeLock)
                {
                    // CREATE_OR_APPEND keeps an index already in the folder and creates one when
                    // there is none.
                    return writer ??= new IndexWriter(Directory, new IndexWriterConfig(Version, Analyzer) { OpenMode = OpenMode.CREATE_OR_APPEND });
                }
            }
        }

        /// <summary>
        /// Replaces the whole index by these documents. On failure the index stays as it was.
        /// </summary>
        public virtual void CreateIndex(IEnumerable<T> models)
        {
            lock (writeLock)
            {
                var indexWriter = Writer;
                try
                {
                    // The enumeration of models runs inside the try as well, so an exception
                    // thrown while producing them is rolled back like a failed add.
                    indexWriter.DeleteAll();
                    foreach (var model in models)
                    {
                        // Null models and models whose key property yields no value are skipped
                        // silently, since they could never be updated or deleted by key.
                        if (model != null && KeyOf(model) != null)
                            indexWriter.AddDocument(ToDocument(model));
                    }
                    indexWriter.Commit();
                }
                catch
                {
                    // Rollback drops all changes since the last commit and closes the writer; the
                    // next use opens a new one.
                    indexWriter.Rollback();
                    writer = null;
                    throw;
                }
            }
        }

        public virtual void AddOrUpdateDocument(T model)
        {
            // A null model also ends here, because KeyOf returns null for it.
            var key = KeyOf(model) ?? throw new ArgumentException("The document has no key");
            lock (writeLock)
            {
                Writer.UpdateDocument(new Term(KeyProperty.Name, key), ToDocument(model));
                // Every single change is committed at once, so callers never flush, but a run of
                // many calls pays for one commit each.
                Writer.Commit();
            }
        }

        /// <summary>
        /// Removes the document with the key of the given model.
        /// </summary>
        public virtual void DeleteFromIndex(T model)
        {
            var key = KeyOf(model);
            // A null model or one without a key is ignored here, where AddOrUpdateDocument throws
            // for it.
            if (key == null)
                return;
            lock (writeLock)
            {
                Writer.DeleteDocuments(new Term(KeyProperty.Name, key));
                Writer.Commit();
            }
        }

        /// <summary>
        /// The best matches for the probe: the text of each analyzed property is searched in that
        /// field (with its weight), and the values of Filter properties limit the result to
        /// documents holding one of them. Each key comes back once, best first, with its Score.
        /// </summary>
        public virtual List<T> QueryIndex(T probe)
        {
            var textQuery = new BooleanQuery();
            var filterQueries = new List<Query>();

            foreach (var (property, index) in Fields)
            {
                // Values gives nothing for null and one entry per list item, so an unset probe
                // property adds no clause.
                var values = Values(property.GetValue(probe));
                if (values.Count == 0)
                    continue;

                // Filter values must equal a stored term exactly: they aren't analyzed, and blank
                // values are kept.
                if (index.Filter)
                {
                    var filter = new BooleanQuery();
                    foreach (var value in values)
                        filter.Add(new TermQuery(new Term(property.Name, value)), Occur.SHOULD);
                    filterQueries.Add(filter);
                }
                else if (index.Analyze && !index.UniqueInResult)
                {
                    var parser = new QueryParser(Version, property.Name, Analyzer);
                    foreach (var value in values.Where(v => !string.IsNullOrWhiteSpace(v)))
                    {
                        // Escape makes characters such as quotes, colons or wildcards searched as
                        // text instead of read as query syntax.
                        var query = parser.Parse(QueryParserBase.Escape(value));
                        // Weight divided by ten becomes the boost: a Weight of 25 gives 2.5, 10
                        // gives 1, and 0 gives a clause that adds no score.
                        query.Boost = (int)index.Weight / 10f;
                        // The text clauses are optional among themselves, so a hit has to match at
                        // least one of them.
                        textQuery.Add(query, Occur.SHOULD);
                    }
                }
            }

            // Without any text clause nothing is searched, so a probe that sets only filter or
            // unanalyzed properties returns an empty list.
            if (textQuery.Clauses.Count == 0)
                return new List<T>();

            // The text part and every filter are all required: a hit must match some text and one
            // value of each filter.
            var search = new BooleanQuery { { textQuery, Occur.MUST } };
            foreach (var filter in filterQueries)
                search.Add(filter, Occur.MUST);

            var result = new List<T>();
            var keys = new HashSet<string>();
            // Opening the reader from the writer, with deletes applied, shows the writer's latest
            // changes. It also opens the writer if none is open yet.
            using (var reader = DirectoryReader.Open(Writer, true))
            {
                var searcher = new IndexSearcher(reader);
                // At most MaxResults hits are read before duplicate keys are dropped, so the list
                // can hold fewer than MaxResults models.
                foreach (var hit in searcher.Search(search, MaxResults).ScoreDocs)
                {
                    var document = searcher.Doc(hit.Doc);
                    // Hits come best first, so for a repeated key the best-scoring copy is kept.
                    // Documents without a key all share the empty key, and only the first of them
                    // survives.
                    if (!keys.Add(document.Get(KeyProperty.Name) ?? string.Empty))
                        continue;
                    var model = FromDocument(document);
                    // The score is never stored in the index; it comes from this hit.
                    model.SetScore(hit.Score);
                    result.Add(model);
                }
            }
            return result;
        }

        protected virtual string KeyOf(T model)
        {
            // For a list key property the first item is the key; null or an empty list gives no
            // key.
            return model == null ? null : Values(KeyProperty.GetValue(model)).FirstOrDefault();
        }

        protected virtual Document ToDocument(T model)
        {
            var document = new Document();
            foreach (var (property, index) in Fields)
            {
                foreach (var value in Values(property.GetValue(model)))
                {
                    // Only free-text properties of type string or a string list are tokenized.
                    // Keys, filters, numbers, dates and enums become one exact term per value,
                    // which is what TermQuery and UpdateDocument match. Every field is stored so
                    // FromDocument can rebuild the model.
                    if (index.Analyze && !index.Filter && !index.UniqueInResult && IsText(property.PropertyType))
                        document.Add(new TextField(property.Name, value, Field.Store.YES));
                    else
                        document.Add(new StringField(property.Name, value, Field.Store.YES));
                }
            }
            return document;
        }

        protected virtual T FromDocument(Document document)
        {
            var model = new T();
            foreach (var (property, _) in Fields)
            {
                // A list property was written as several fields with the same name, so all stored
                // values are read.
                var stored = document.GetValues(property.Name);
                // Properties with nothing stored, or without a setter, keep the value that new T()
                // gave them.
                if (stored == null || stored.Length == 0 || !property.CanWrite)
                    continue;

                var type = property.PropertyType;
                var itemType = ListItemType(type);
                if (itemType != null)
                {
                    // A list property always receives a new List of its item type, so its declared
                    // type has to accept such a List.
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                    foreach (var value in stored)
                        list.Add(ConvertTo(value, itemType));
                    property.SetValue(model, list);
                }
                else
                {
                    // For a single-valued property only the first stored value is used.
                    property.SetValue(model, ConvertTo(stored[0], type));
                }
            }
            return model;
        }

        private static bool IsText(Type type)
        {
            return type == typeof(string) || ListItemType(type) == typeof(string);
        }

        private static Type ListItemType(Type type)
        {
            // A string is IEnumerable of char, but it is stored as one value, so it must not count
            // as a list.
            if (type == typeof(string))
                return null;
            // The type itself is included because GetInterfaces on a type declared as
            // IEnumerable<T> doesn't list that interface; List<int> and IEnumerable<int> both give
            // int.
            var enumerable = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        private static object ConvertTo(string value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
                return value;
            // Values wrote enums by name, so they are parsed back by name; a name the enum no
            // longer has throws.
            if (target.IsEnum)
                return Enum.Parse(target, value);
            // Invariant culture both here and in Values makes numbers and dates read back the way
            // they were written, whatever the server's culture.
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value as index terms: nothing for null, one per item for a list.
        /// </summary>
        private static List<string> Values(object value)
        {
            var result = new List<string>();
            if (value == null)
                return result;
            // Checked before IEnumerable so a string becomes one term, not one per character.
            if (value is string text)
            {
                result.Add(text);
                return result;
            }
            if (value is IEnumerable items)
            {
                foreach (var item in items)
                {
                    // Null items are dropped, so a list holding "a", null and "b" yields two
                    // values.
                    if (item != null)
                        result.Add(System.Convert.ToString(item, CultureInfo.InvariantCulture));
                }
                return result;
            }
            result.Add(System.Convert.ToString(value, CultureInfo.InvariantCulture));
            return result;
        }

        public void Dispose()
        {
            lock (writeLock)
            {
                // Disposing the writer releases the folder's write lock. The Directory is disposed
                // only after the writer that uses it.
                writer?.Dispose();
                writer = null;
            }
            Directory.Dispose();
        }
    }
}
