/*
 * Carries whether EntityHelper.Save wrote or matched a row.
 */
namespace QuaraNo.Orm.Entities
{
    /// <summary>The outcome of EntityHelper.Save.</summary>
    public class EntitySaveResult
    {
        public EntitySaveResult(bool ok)
        {
            OK = ok;
        }

        public bool OK { get; }
    }
}
