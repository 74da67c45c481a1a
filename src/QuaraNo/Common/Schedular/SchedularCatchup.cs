namespace QuaraNo.Common.Schedular
{
    /// <summary>
    /// What a schedule does with the runs it missed while the application was down.
    /// </summary>
    public enum SchedularCatchup
    {
        /// <summary>
        /// Missed runs are dropped; the next run is the next regular one.
        /// </summary>
        Skip = 0,

        /// <summary>
        /// One run makes up for all missed ones.
        /// </summary>
        Once = 1,

        /// <summary>
        /// Every missed run is made up, one after the other.
        /// </summary>
        All = 2
    }
}
