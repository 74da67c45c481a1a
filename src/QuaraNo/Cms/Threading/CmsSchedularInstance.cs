using System;

namespace QuaraNo.Cms.Threading
{
    /// <summary>
    /// A job the scheduler can run; a schedule names its type. The request context is a local one
    /// of the system account in the schedule's domain; its Storage holds the
    /// CmsSchedularInstanceModel of the schedule (with its Parameters).
    /// </summary>
    public interface CmsSchedularInstance
    {
        void Execute(CmsRequestContext requestContext, DateTime moment);
    }
}
