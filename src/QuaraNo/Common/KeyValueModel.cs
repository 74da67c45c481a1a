namespace QuaraNo.Common
{
    /// <summary>
    /// An id with a display label, used for dropdown options.
    /// </summary>
    public class KeyValueModel<T>
    {
        public KeyValueModel()
        {
        }

        public KeyValueModel(T id, string label)
        {
            Id = id;
            Label = label;
        }

        public T Id { get; set; }

        public string Label { get; set; }
    }
}
