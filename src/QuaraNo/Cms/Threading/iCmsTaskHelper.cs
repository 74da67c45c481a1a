using QuaraNo.Cms.Activities;

namespace QuaraNo.Cms.Threading
{
    public interface iCmsTaskHelper
    {
        /// <summary>
        /// Runs the task in the background, in a local request context of the system account. A
        /// task that is also an activity is stored with its progress (0, then 100 or -1).
        /// </summary>
        void Add(CmsRequestContext requestContext, ActivityTask task);
    }
}
