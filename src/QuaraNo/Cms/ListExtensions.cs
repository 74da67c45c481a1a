namespace QuaraNo.Cms
{
    public static class ListExtensions
    {
        /// <summary>
        /// Adds the item unless it is null; returns the list, so calls can be chained.
        /// </summary>
        public static List<T> AddNotNull<T>(this List<T> list, T item)
        {
            if (item != null) list.Add(item);
            return list;
        }

        /// <summary>
        /// Adds the items that are not null (nothing for a null sequence); returns the list.
        /// </summary>
        public static List<T> AddNotNull<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null) list.AddRange(items.Where(i => i != null));
            return list;
        }
    }
}
