namespace QuaraNo.Common.Lucene
{
    /// <summary>
    /// How much a match in a field counts; the value is the boost in tenths (Normal = 1.0).
    /// </summary>
    public enum FieldWeight
    {
        Normal = 10,
        Important = 20
    }
}
