namespace QuaraNo.Orm
{
    /// <summary>
    /// Left, LeftJoin and Left_Outer all mean LEFT JOIN; the callers use all three names.
    /// </summary>
    public enum JoinType
    {
        Inner = 0,
        Left = 1,
        LeftJoin = Left,
        Left_Outer = Left,
    }

    public enum OrderByDirection
    {
        Ascending = 0,
        Descending = 1,
    }

    public enum FieldAggregation
    {
        Max = 0,
    }
}
