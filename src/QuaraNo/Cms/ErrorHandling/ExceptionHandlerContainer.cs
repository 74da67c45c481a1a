using System.Collections.Generic;

namespace QuaraNo.Cms.ErrorHandling
{
    /// <summary>
    /// The exception handlers, run in the order they were added.
    /// </summary>
    public class ExceptionHandlerContainer
    {
        private readonly List<CmsExceptionHandlerResponseBase> handlers = new List<CmsExceptionHandlerResponseBase>();

        /// <summary>
        /// Adds a handler at the end; a null handler or one already present is skipped.
        /// </summary>
        public ExceptionHandlerContainer Add(CmsExceptionHandlerResponseBase handler)
        {
            lock (handlers)
            {
                if (handler != null && !handlers.Contains(handler))
                {
                    handlers.Add(handler);
                }
            }

            return this;
        }

        public List<CmsExceptionHandlerResponseBase> Handlers
        {
            get
            {
                lock (handlers)
                {
                    return new List<CmsExceptionHandlerResponseBase>(handlers);
                }
            }
        }
    }
}
