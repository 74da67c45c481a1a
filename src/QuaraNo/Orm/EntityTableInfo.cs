namespace QuaraNo.Orm
{
    /// <summary>
    /// A table as its XxxFields class describes it: name, columns, primary key, the
    /// last-modified column and the named indexes. Returned by XxxFields.Table.
    /// </summary>
    public class EntityTableInfo
    {
        public EntityTableInfo(string name, Type fieldsType)
        {
            Name = name;
            FieldsType = fieldsType;
        }

        public string Name { get; }

        /// <summary>The XxxFields class that declares this table.</summary>
        public Type FieldsType { get; }

        public List<iMetaDataField> Fields { get; } = new List<iMetaDataField>();

        public iMetaDataField PrimaryKey => Fields.FirstOrDefault(f => f.PrimaryKey);

        /// <summary>The column marked [EntityFieldLastModifiedIndex], or null.</summary>
        public iMetaDataField LastModified { get; internal set; }

        /// <summary>Index name to its columns, in declaration order.</summary>
        public Dictionary<string, List<iMetaDataField>> Indexes { get; } = new Dictionary<string, List<iMetaDataField>>();

        public override string ToString() => Name;
    }
}
