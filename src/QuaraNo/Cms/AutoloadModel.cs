using System;
using QuaraNo.Orm;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The request of an autoload list: the page, the sort field and direction.
    /// </summary>
    public class AutoloadModel : iPagerModel
    {
        public int Page { get; set; }
        public int PageSize { get; set; } = 20;

        /// <summary>
        /// Name (or number) of the sort field; read with SortFieldAs.
        /// </summary>
        public string SortField { get; set; }
        public OrderByDirection SortDirection { get; set; }

        /// <summary>
        /// The sort field as T (an enum or a nullable enum); default when unset or unknown.
        /// </summary>
        public T SortFieldAs<T>()
        {
            if (string.IsNullOrEmpty(SortField))
            {
                return default;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (type.IsEnum)
                {
                    return Enum.TryParse(type, SortField, true, out var value) && Enum.IsDefined(type, value) ? (T)value : default;
                }

                return (T)Convert.ChangeType(SortField, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }

    /// <summary>
    /// An autoload request with a filter.
    /// </summary>
    public class AutoloadModel<TFilter> : AutoloadModel
    {
        public TFilter Filter { get; set; }
    }
}
