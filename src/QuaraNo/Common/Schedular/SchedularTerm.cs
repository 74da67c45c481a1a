namespace QuaraNo.Common.Schedular
{
    /// <summary>
    /// The unit of a schedule's interval ("every Quantity Terms"). The numeric order follows the
    /// length of the period.
    /// </summary>
    public enum SchedularTerm
    {
        Minute = 1,
        Hour = 2,
        Day = 3,
        Week = 4,
        Month = 5,
        Year = 6
    }
}
