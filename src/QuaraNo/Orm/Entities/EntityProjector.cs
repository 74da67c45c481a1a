using System.Collections;
using System.Linq.Expressions;
using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Merges joined rows into a tree of models. One root object per distinct root key (each row
    /// when the model has no key); nested [EntityProjector] lists are filled from the joined rows,
    /// deduplicated by their key, and rows whose child key is null (LEFT JOIN without a match) add
    /// no child. Nested single objects are filled from the row that creates their parent;
    /// List&lt;simple&gt; properties collect the distinct values of their field.
    /// </summary>
    public class EntityProjector<T> where T : class, new()
    {
        private readonly EntityProjectionNode _root;

        public EntityProjector()
        {
            _root = new EntityProjectionNode(typeof(T));
        }

        private EntityProjector(EntityProjectionNode root)
        {
            _root = root;
        }

        public static EntityProjector<T> CreateFromModel()
        {
            return new EntityProjector<T>(EntityProjectionNode.FromModel(typeof(T), true));
        }

        public EntityProjector<T> Add<TP>(Expression<Func<T, TP>> property, iEntityField field)
        {
            var (node, info) = _root.Resolve(property);
            node.SetFields(info, new[] { field });
            return this;
        }

        /// <summary>
        /// A property computed from the root model and the row, e.g.
        /// Add(m => m.Files[0].IsDefault, (m, row) => ...) for each nested element.
        /// </summary>
        public EntityProjector<T> Add<TP>(Expression<Func<T, TP>> property, Func<T, Dictionary<iMetaDataField, object>, object> compute)
        {
            var (node, info) = _root.Resolve(property);
            node.SetCompute(info, (root, row) => compute((T)root, row));
            return this;
        }

        /// <summary>The first of the fields with a non-null value is taken; an aggregate field is selected as such.</summary>
        public EntityProjector<T> Set<TP>(Expression<Func<T, TP>> property, params iEntityField[] fields)
        {
            var (node, info) = _root.Resolve(property);
            node.SetFields(info, fields);
            return this;
        }

        /// <summary>The fields the projector reads, each once.</summary>
        public IEnumerable<iEntityField> Fields()
        {
            return _root.AllFields().GroupBy(f => f.Field).Select(g => g.First()).ToList();
        }

        /// <summary>The GROUP BY keys: root and nested keys, or none when a nested list has no key.</summary>
        internal IEnumerable<iEntityField> KeyFields()
        {
            return _root.GroupKeys().GroupBy(f => f.Field).Select(g => g.First()).ToList();
        }

        /// <summary>Runs the query and merges its rows; a query without fields gets the projector's.</summary>
        public List<T> Merge(EntityHelper entityHelper, Query query)
        {
            if (!query.HasFields)
            {
                if (_root.HasAggregate())
                    query.AddGroupingAndFields(this);
                else
                    query.AddField(Fields());
            }

            var roots = new List<T>();
            var rootIndex = new Dictionary<string, T>();
            var children = new Dictionary<object, Dictionary<EntityProjectionNode, Dictionary<string, object>>>(ReferenceEqualityComparer.Instance);

            entityHelper.FetchRows(query, null, (recnr, row) =>
            {
                T root;
                var created = false;
                if (_root.Keys.Count > 0)
                {
                    var key = _root.KeyOf(row);
                    if (key == null)
                        return;
                    if (!rootIndex.TryGetValue(key, out root))
                    {
                        root = (T)_root.Create(row, null);
                        rootIndex.Add(key, root);
                        roots.Add(root);
                        created = true;
                    }
                }
                else
                {
                    root = (T)_root.Create(row, null);
                    roots.Add(root);
                    created = true;
                }
                MergeChildren(_root, root, row, root, created, children);
            });
            return roots;
        }

        private static void MergeChildren(EntityProjectionNode node, object instance, Dictionary<iMetaDataField, object> row, object root, bool created,
            Dictionary<object, Dictionary<EntityProjectionNode, Dictionary<string, object>>> index)
        {
            if (!created)
                node.MergeAggregates(instance, row);

            foreach (var valueList in node.ValueLists)
            {
                var list = GetOrCreateList(valueList.Property, instance);
                if (row.TryGetValue(valueList.Field.Field, out var value) && value != null)
                {
                    var elementType = EntityProjectionNode.ListElementType(valueList.Property.PropertyType);
                    var converted = EntityValueConverter.Convert(value, elementType);
                    if (!list.Contains(converted))
                        list.Add(converted);
                }
            }

            foreach (var child in node.Children)
            {
                if (!child.IsList)
                {
                    var current = child.Property.GetValue(instance);
                    var childCreated = false;
                    if (created || current == null)
                    {
                        current = child.Node.Create(row, root);
                        child.Property.SetValue(instance, current);
                        childCreated = true;
                    }
                    MergeChildren(child.Node, current, row, root, childCreated, index);
                    continue;
                }

                var items = GetOrCreateList(child.Property, instance);
                var key = child.Node.KeyOf(row);
                if (key == null)
                    continue;
                if (!index.TryGetValue(instance, out var byNode))
                    index[instance] = byNode = new Dictionary<EntityProjectionNode, Dictionary<string, object>>();
                if (!byNode.TryGetValue(child.Node, out var byKey))
                    byNode[child.Node] = byKey = new Dictionary<string, object>();
                var itemCreated = false;
                if (!byKey.TryGetValue(key, out var item))
                {
                    item = child.Node.Create(row, root);
                    byKey.Add(key, item);
                    items.Add(item);
                    itemCreated = true;
                }
                MergeChildren(child.Node, item, row, root, itemCreated, index);
            }
        }

        private static IList GetOrCreateList(System.Reflection.PropertyInfo property, object instance)
        {
            if (property.GetValue(instance) is IList list)
                return list;
            var elementType = EntityProjectionNode.ListElementType(property.PropertyType);
            list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            property.SetValue(instance, list);
            return list;
        }
    }
}
