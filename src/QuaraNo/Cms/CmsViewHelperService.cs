using System;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Makes the view helper of a request scope.
    /// </summary>
    public class CmsViewHelperService
    {
        public virtual CmsViewHelper CreateNewHelper(IServiceProvider serviceProvider)
        {
            return new CmsViewHelper();
        }
    }
}
