namespace QuaraNo.Orm
{
    /// <summary>
    /// A WHERE or ON condition. Built from EntityField operators (==, !=, &lt;, &gt;, %) and
    /// combined with &amp; and |; every implementation derives from Condition.
    /// </summary>
    public interface ICondition
    {
    }
}
