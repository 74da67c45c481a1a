namespace QuaraNo.Orm.Entities
{
    public static class EntityBaseExtensions
    {
        /// <summary>Null-safe: false for null and for an entity that is not stored.</summary>
        public static bool Exists(this EntityBase entity)
        {
            return entity != null && entity.IsExisting;
        }
    }
}
