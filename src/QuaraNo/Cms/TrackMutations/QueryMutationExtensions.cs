/*
 * Adds to an ORM query a join onto the mutation table for an entity type. The primary key field is
 * found by reflection over the entity's field definitions, and the source id comes from
 * MutationLoggerHelper.
 */
using System.Linq;
using System.Reflection;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.TrackMutations
{
    public static class QueryMutationExtensions
    {
        /// <summary>
        /// Left-joins the mutation rows of TEntity (same source, FkMutation = its primary key), so
        /// a projection can select e.g. MAX(TrackMutationsFields.DateModified) per row.
        /// </summary>
        public static Query AddMutationLimit<TEntity>(this Query query, CmsRequestContext requestContext, iPagerModel pager)
            where TEntity : EntityBase, new()
        {
            var loggerHelper = requestContext.GetService<MutationLoggerHelper>();
            // A throwaway instance is created only to reach its EntityTable metadata.
            var table = new TEntity().EntityTable;
            // Scans the public static EntityField properties of the table's fields type for the
            // one whose Field equals the primary key. First throws when no such property exists.
            var primaryKey = table.FieldsType
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(EntityField))
                .Select(p => p.GetValue(null) as EntityField)
                .First(f => f is not null && f.Field == table.PrimaryKey);

            // A left join keeps entities that have no mutation rows; for them the mutation columns
            // are null.
            return query.AddJoin(TrackMutationsFields.Table, JoinType.Left,
                (TrackMutationsFields.FkMutation == primaryKey) & (TrackMutationsFields.FkSource == loggerHelper.GetSource(typeof(TEntity))));
        }
    }
}
