using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// How one model type is filled from a row: its scalar properties (one field, or several of
    /// which the first non-null wins, or a computed value), its key, its nested lists and nested
    /// single objects, and List&lt;simple&gt; properties that collect the distinct values of a field.
    /// Built from the model's [XxxField(...)] and [EntityProjector] attributes.
    /// </summary>
    internal sealed class EntityProjectionNode
    {
        internal sealed class Scalar
        {
            public PropertyInfo Property;
            public List<iEntityField> Fields = new List<iEntityField>();
            public Func<object, Dictionary<iMetaDataField, object>, object> Compute;
        }

        internal sealed class Child
        {
            public PropertyInfo Property;
            public EntityProjectionNode Node;
            public bool IsList;
        }

        internal sealed class ValueList
        {
            public PropertyInfo Property;
            public iEntityField Field;
        }

        public EntityProjectionNode(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
        public List<Scalar> Scalars { get; } = new List<Scalar>();
        public List<Child> Children { get; } = new List<Child>();
        public List<ValueList> ValueLists { get; } = new List<ValueList>();
        public List<iEntityField> Keys { get; } = new List<iEntityField>();

        public bool HasContent => Scalars.Count > 0 || ValueLists.Count > 0 || Children.Count > 0;

        /// <summary>Reads the attributes of type; with nested false only its own scalars.</summary>
        public static EntityProjectionNode FromModel(Type type, bool nested, HashSet<Type> path = null)
        {
            var node = new EntityProjectionNode(type);
            path = path ?? new HashSet<Type>();
            path.Add(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || property.GetSetMethod() == null)
                    continue;
                var fields = property.GetCustomAttributes<EntityFieldReferenceAttribute>(true).Select(a => a.Field).Where(f => f != null).ToList();
                var projector = property.GetCustomAttribute<EntityProjectorAttribute>(true);
                var propertyType = property.PropertyType;

                if (IsSimple(propertyType))
                {
                    if (fields.Count == 0)
                        continue;
                    node.Scalars.Add(new Scalar { Property = property, Fields = fields });
                    if (projector?.Key == true)
                        node.Keys.Add(fields[0]);
                    continue;
                }

                if (!nested)
                    continue;

                var elementType = ListElementType(propertyType);
                if (elementType != null)
                {
                    if (IsSimple(elementType))
                    {
                        if (fields.Count > 0)
                            node.ValueLists.Add(new ValueList { Property = property, Field = fields[0] });
                    }
                    else if (projector != null && !path.Contains(elementType) && elementType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var child = FromModel(elementType, true, new HashSet<Type>(path));
                        if (child.HasContent)
                            node.Children.Add(new Child { Property = property, Node = child, IsList = true });
                    }
                    continue;
                }

                // A nested single object is filled when its type maps any field.
                if (propertyType.IsClass && !path.Contains(propertyType) && propertyType.GetConstructor(Type.EmptyTypes) != null
                    && !typeof(IEnumerable).IsAssignableFrom(propertyType))
                {
                    var child = FromModel(propertyType, true, new HashSet<Type>(path));
                    if (child.HasContent)
                        node.Children.Add(new Child { Property = property, Node = child, IsList = false });
                }
            }
            return node;
        }

        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[]);
        }

        /// <summary>The element type of List&lt;X&gt;, IList&lt;X&gt;, ICollection&lt;X&gt; or IEnumerable&lt;X&gt;; null otherwise.</summary>
        public static Type ListElementType(Type type)
        {
            if (!type.IsGenericType || type == typeof(string))
                return null;
            var definition = type.GetGenericTypeDefinition();
            if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>) || definition == typeof(IEnumerable<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        /// <summary>All fields the node and its children read, in declaration order.</summary>
        public IEnumerable<iEntityField> AllFields()
        {
            foreach (var scalar in Scalars)
                foreach (var field in scalar.Fields)
                    yield return field;
            foreach (var key in Keys)
                yield return key;
            foreach (var list in ValueLists)
                yield return list.Field;
            foreach (var child in Children)
                foreach (var field in child.Node.AllFields())
                    yield return field;
        }

        /// <summary>
        /// The keys of the tree for GROUP BY (plus the fields of value lists): only when the root and
        /// every nested list have a key, else none (rows are then merged in memory only).
        /// </summary>
        public List<iEntityField> GroupKeys()
        {
            var rv = new List<iEntityField>();
            return Keys.Count > 0 && CollectKeys(rv) ? rv : new List<iEntityField>();
        }

        private bool CollectKeys(List<iEntityField> rv)
        {
            rv.AddRange(Keys);
            // Each distinct value of a collected list is a row of its own.
            rv.AddRange(ValueLists.Select(v => v.Field));
            foreach (var child in Children)
            {
                if (child.IsList && child.Node.Keys.Count == 0)
                    return false;
                if (!child.Node.CollectKeys(rv))
                    return false;
            }
            return true;
        }

        public bool HasAggregate() => AllFields().Any(f => f.Field.Aggregation.HasValue);

        #region Paths (Add/Set)

        /// <summary>
        /// Follows m => m.A.B, m => m.List[0].B to the node of the last object and its property;
        /// missing nested nodes are created.
        /// </summary>
        public (EntityProjectionNode node, PropertyInfo property) Resolve(LambdaExpression expression)
        {
            var chain = new List<PropertyInfo>();
            var current = expression.Body;
            while (current is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                current = unary.Operand;
            while (!(current is ParameterExpression))
            {
                switch (current)
                {
                    case MemberExpression member when member.Member is PropertyInfo property:
                        chain.Insert(0, property);
                        current = member.Expression;
                        break;
                    case MethodCallExpression call when call.Method.Name == "get_Item" && call.Object != null:
                        current = call.Object;
                        break;
                    case BinaryExpression binary when binary.NodeType == ExpressionType.ArrayIndex:
                        current = binary.Left;
                        break;
                    case UnaryExpression unary when unary.NodeType == ExpressionType.Convert:
                        current = unary.Operand;
                        break;
                    default:
                        throw new ArgumentException($"Unsupported projection path {expression}");
                }
            }
            if (chain.Count == 0)
                throw new ArgumentException($"Projection path {expression} names no property");

            var node = this;
            for (int i = 0; i < chain.Count - 1; i++)
            {
                var property = chain[i];
                var child = node.Children.FirstOrDefault(c => c.Property.Name == property.Name);
                if (child == null)
                {
                    var elementType = ListElementType(property.PropertyType);
                    child = new Child
                    {
                        Property = property,
                        IsList = elementType != null,
                        Node = new EntityProjectionNode(elementType ?? property.PropertyType),
                    };
                    node.Children.Add(child);
                }
                node = child.Node;
            }
            return (node, chain[chain.Count - 1]);
        }

        /// <summary>Maps the property to the fields (first non-null wins), replacing any mapping.</summary>
        public void SetFields(PropertyInfo property, IEnumerable<iEntityField> fields)
        {
            var list = fields.Where(f => f != null).ToList();
            var elementType = ListElementType(property.PropertyType);
            if (elementType != null && IsSimple(elementType))
            {
                ValueLists.RemoveAll(v => v.Property.Name == property.Name);
                ValueLists.Add(new ValueList { Property = property, Field = list.First() });
                return;
            }
            var scalar = Scalars.FirstOrDefault(s => s.Property.Name == property.Name);
            if (scalar == null)
                Scalars.Add(scalar = new Scalar { Property = property });
            scalar.Fields = list;
            scalar.Compute = null;
        }

        public void SetCompute(PropertyInfo property, Func<object, Dictionary<iMetaDataField, object>, object> compute)
        {
            var scalar = Scalars.FirstOrDefault(s => s.Property.Name == property.Name);
            if (scalar == null)
                Scalars.Add(scalar = new Scalar { Property = property });
            scalar.Fields = new List<iEntityField>();
            scalar.Compute = compute;
        }

        #endregion

        #region Filling

        public object Create(Dictionary<iMetaDataField, object> row, object root)
        {
            var instance = Activator.CreateInstance(Type);
            Fill(instance, row, root ?? instance);
            return instance;
        }

        /// <summary>Sets the scalars of one object from the row.</summary>
        public void Fill(object instance, Dictionary<iMetaDataField, object> row, object root)
        {
            foreach (var scalar in Scalars)
            {
                object value = null;
                if (scalar.Compute != null)
                    value = scalar.Compute(root, row);
                else
                {
                    foreach (var field in scalar.Fields)
                    {
                        if (row.TryGetValue(field.Field, out value) && value != null && !(value is DBNull))
                            break;
                        value = null;
                    }
                }
                scalar.Property.SetValue(instance, EntityValueConverter.Convert(value, scalar.Property.PropertyType));
            }
        }

        /// <summary>
        /// For an object met again in a later row: a MAX field keeps the largest value (the rows of
        /// nested lists split the groups, so each row holds a partial MAX).
        /// </summary>
        public void MergeAggregates(object instance, Dictionary<iMetaDataField, object> row)
        {
            foreach (var scalar in Scalars)
            {
                if (scalar.Compute != null || scalar.Fields.Count != 1 || scalar.Fields[0].Field.Aggregation != FieldAggregation.Max)
                    continue;
                if (!row.TryGetValue(scalar.Fields[0].Field, out var value) || value == null || value is DBNull)
                    continue;
                var converted = EntityValueConverter.Convert(value, scalar.Property.PropertyType);
                var current = scalar.Property.GetValue(instance);
                if (current == null || (converted is IComparable c && c.CompareTo(current) > 0))
                    scalar.Property.SetValue(instance, converted);
            }
        }

        /// <summary>The key of this node in the row; null when a key value is null (no joined row).</summary>
        public string KeyOf(Dictionary<iMetaDataField, object> row)
        {
            var fields = Keys.Count > 0 ? Keys : Scalars.SelectMany(s => s.Fields).Concat(ValueLists.Select(v => v.Field)).ToList();
            var parts = new List<string>(fields.Count);
            var anyValue = false;
            foreach (var field in fields)
            {
                row.TryGetValue(field.Field, out var value);
                if (value is DBNull)
                    value = null;
                if (value == null && Keys.Count > 0)
                    return null;
                anyValue |= value != null;
                parts.Add(value == null ? "\u0000" : EntityValueConverter.Convert<string>(value));
            }
            // A row without a key and without any value of this node (a LEFT JOIN without a match) is skipped.
            return anyValue ? string.Join("\u0001", parts) : null;
        }

        #endregion
    }
}
