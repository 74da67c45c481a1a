namespace QuaraNo.Cms
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Sets the value for the key, adding the key or replacing its value.
        /// </summary>
        public static IDictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
            return dictionary;
        }
    }
}
