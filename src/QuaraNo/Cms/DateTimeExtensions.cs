namespace QuaraNo.Cms
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The moment <paramref name="days"/> days later (earlier when negative).
        /// </summary>
        public static DateTime AddDay(this DateTime value, int days)
        {
            return value.AddDays(days);
        }

        /// <summary>
        /// The moment <paramref name="days"/> days later; null stays null.
        /// </summary>
        public static DateTime? AddDay(this DateTime? value, int days)
        {
            return value?.AddDays(days);
        }

        /// <summary>
        /// The date part (midnight); null stays null.
        /// </summary>
        public static DateTime? Date(this DateTime? value)
        {
            return value?.Date;
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC (Unix time).
        /// </summary>
        public static long ToTimestamp(this DateTime value)
        {
            var specified = value.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(value, DateTimeKind.Local) : value;
            return new DateTimeOffset(specified).ToUnixTimeSeconds();
        }
    }
}
