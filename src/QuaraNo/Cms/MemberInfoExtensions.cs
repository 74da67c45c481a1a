using System.Reflection;

namespace QuaraNo.Cms
{
    public static class MemberInfoExtensions
    {
        /// <summary>
        /// True when the member (or, for a method or property, a base declaration) carries a T.
        /// </summary>
        public static bool HasAttribute<T>(this MemberInfo member) where T : Attribute
        {
            return member != null && member.IsDefined(typeof(T), true);
        }
    }
}
