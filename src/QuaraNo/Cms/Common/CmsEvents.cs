using System;
using System.Collections.Generic;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// Process-wide events of the CMS.
    /// </summary>
    public class CmsEvents
    {
        /// <summary>
        /// Raised once per maintenance pass, with a request context of the system account.
        /// </summary>
        public event Action<CmsRequestContext> OnMaintenanceRun;

        /// <summary>
        /// Raised when nodes changed; the site structure cache listens to it.
        /// </summary>
        public event Action OnNodeUpdate;

        public void NodeUpdate()
        {
            OnNodeUpdate?.Invoke();
        }

        /// <summary>
        /// Raises OnMaintenanceRun; every subscriber runs, a failing one does not stop the others.
        /// </summary>
        public void MaintenanceRun(CmsRequestContext requestContext)
        {
            var handlers = OnMaintenanceRun;
            if (handlers == null)
            {
                return;
            }

            List<Exception> errors = null;
            foreach (Action<CmsRequestContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(requestContext);
                }
                catch (Exception ex)
                {
                    (errors ??= new List<Exception>()).Add(ex);
                }
            }

            if (errors != null)
            {
                throw new AggregateException(errors);
            }
        }
    }
}
