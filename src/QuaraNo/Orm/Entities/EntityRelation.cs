using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// A join between two tables, ON left = right. Query.AddJoin joins whichever of the two tables
    /// the query does not hold yet; the default join type is Inner. Declared by the XxxFields
    /// classes in their nested Relations class, e.g.
    /// <c>public static EntityRelation DomainDns => new EntityRelation(DomainFields.Id, DomainDnsFields.FkDomain);</c>
    /// </summary>
    public class EntityRelation
    {
        public EntityRelation(iEntityField left, iEntityField right, JoinType joinType = JoinType.Inner)
        {
            Left = left;
            Right = right;
            JoinType = joinType;
        }

        public iEntityField Left { get; }
        public iEntityField Right { get; }
        public JoinType JoinType { get; }
    }
}
