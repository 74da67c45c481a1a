namespace QuaraNo.Cms
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// True for null or for a sequence without elements.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            if (source == null) return true;
            if (source is ICollection<T> collection) return collection.Count == 0;
            if (source is IReadOnlyCollection<T> readOnly) return readOnly.Count == 0;

            using var enumerator = source.GetEnumerator();
            return !enumerator.MoveNext();
        }

        /// <summary>
        /// The items joined with the separator ("a;b"); null for a null sequence.
        /// </summary>
        public static string Combine(this IEnumerable<string> source, string separator)
        {
            return source == null ? null : string.Join(separator, source);
        }

        /// <summary>
        /// One page of the sequence as the pager asks (Page from 0, PageSize rows; all rows when
        /// there is no pager or no page size).
        /// </summary>
        public static IEnumerable<T> UsePager<T>(this IEnumerable<T> source, iPagerModel pager)
        {
            if (source == null) return Enumerable.Empty<T>();
            if (pager == null || pager.PageSize <= 0) return source;

            var page = Math.Max(pager.Page, 0);
            return source.Skip(page * pager.PageSize).Take(pager.PageSize);
        }
    }
}
