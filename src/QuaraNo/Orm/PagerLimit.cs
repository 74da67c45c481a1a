/*
 * Turns a pager's page number and size into a row offset and count.
 */
using QuaraNo.Cms;

namespace QuaraNo.Orm
{
    /// <summary>The LIMIT/OFFSET a pager asks for.</summary>
    internal static class PagerLimit
    {
        public static bool TryGet(iPagerModel pager, out int offset, out int count)
        {
            offset = 0;
            count = 0;
            // A page size of 0 or less means no limit, and false is returned.
            if (pager == null || pager.PageSize <= 0)
                return false;
            count = pager.PageSize;
            // Page 2 with size 20 gives offset 40; a negative page counts as 0.
            offset = Math.Max(0, pager.Page) * pager.PageSize;
            return true;
        }
    }
}
