using System.Linq.Expressions;
using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Maps a flat row to a model: each property from one field, or from a list of fields of
    /// which the first non-null value wins. CreateFromModel reads the [XxxField(...)] attributes
    /// of T's own simple properties (lists and nested objects are left out).
    /// </summary>
    public class EntityProjectorMapping<T> where T : class, new()
    {
        private readonly EntityProjectionNode _node;

        public EntityProjectorMapping()
        {
            _node = new EntityProjectionNode(typeof(T));
        }

        private EntityProjectorMapping(EntityProjectionNode node)
        {
            _node = node;
        }

        public static EntityProjectorMapping<T> CreateFromModel()
        {
            return new EntityProjectorMapping<T>(EntityProjectionNode.FromModel(typeof(T), false));
        }

        public EntityProjectorMapping<T> Add<TP>(Expression<Func<T, TP>> property, iEntityField field)
        {
            var (node, info) = _node.Resolve(property);
            node.SetFields(info, new[] { field });
            return this;
        }

        /// <summary>The first of the fields with a non-null value is taken.</summary>
        public EntityProjectorMapping<T> Add<TP>(Expression<Func<T, TP>> property, List<iEntityField> fields)
        {
            var (node, info) = _node.Resolve(property);
            node.SetFields(info, fields);
            return this;
        }

        /// <summary>The fields the mapping reads, each once.</summary>
        public IEnumerable<iEntityField> Fields()
        {
            return _node.AllFields().GroupBy(f => f.Field).Select(g => g.First()).ToList();
        }

        public TM FromDictionary<TM>(Dictionary<iMetaDataField, object> values) where TM : T, new()
        {
            var model = new TM();
            _node.Fill(model, values, model);
            return model;
        }
    }
}
