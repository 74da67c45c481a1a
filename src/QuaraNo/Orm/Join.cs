using QuaraNo.Orm.Entities;

namespace QuaraNo.Orm
{
    /// <summary>
    /// An explicit join ON left = right; the query joins whichever of the two tables it does not
    /// hold yet.
    /// </summary>
    public class Join
    {
        public Join(JoinType joinType, iEntityField left, iEntityField right)
        {
            JoinType = joinType;
            Left = left;
            Right = right;
        }

        public JoinType JoinType { get; }
        public iEntityField Left { get; }
        public iEntityField Right { get; }
    }
}
