namespace QuaraNo.Cms.Logging
{
    /// <summary>
    /// Level of an application log row; stored as its number in the log table.
    /// </summary>
    public enum ApplicationLoggingLevel
    {
        Notice = 1,
        Warning = 2,
        Error = 3
    }
}
