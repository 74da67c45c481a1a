using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>Called by EntityHelper.FetchWithDelegate for each row (recnr counts from 0).</summary>
    public delegate void EntityRowDelegate(int recnr, Dictionary<iMetaDataField, object> values);
}
