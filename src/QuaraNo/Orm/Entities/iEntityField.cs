using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// A field of an XxxFields class (or an aggregate of one); Field is its column.
    /// </summary>
    public interface iEntityField
    {
        iMetaDataField Field { get; }
    }
}
