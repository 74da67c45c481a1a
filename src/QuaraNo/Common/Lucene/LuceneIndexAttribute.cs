using System;

namespace QuaraNo.Common.Lucene
{
    /// <summary>
    /// Marks a property of a search model as a field of its index.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LuceneIndexAttribute : Attribute
    {
        /// <summary>
        /// The key of the document: updates and deletes go by it, and results hold each key once.
        /// </summary>
        public bool UniqueInResult { get; set; }

        /// <summary>
        /// Only used to limit results to the probe's values, never scored.
        /// </summary>
        public bool Filter { get; set; }

        public FieldWeight Weight { get; set; } = FieldWeight.Normal;

        /// <summary>
        /// False stores the value as one exact term (not searched as text).
        /// </summary>
        public bool Analyze { get; set; } = true;
    }
}
