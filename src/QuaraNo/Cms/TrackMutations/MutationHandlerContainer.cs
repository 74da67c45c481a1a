/*
 * Keeps the mutation handlers in a list that several threads may register into and read from;
 * every access locks the list, and readers get a copy.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuaraNo.Cms.TrackMutations
{
    /// <summary>
    /// The handlers the mutation tracker hands changes to. Null and already registered handlers
    /// are ignored.
    /// </summary>
    public class MutationHandlerContainer
    {
        private readonly List<IMutationHandler> handlers = new List<IMutationHandler>();

        public MutationHandlerContainer Register(IMutationHandler handler)
        {
            if (handler == null)
                return this;

            lock (handlers)
            {
                // Contains compares with Equals, so without an override only the same instance
                // counts as registered; a second instance of one handler type is still added.
                if (!handlers.Contains(handler))
                    handlers.Add(handler);
            }
            return this;
        }

        public List<IMutationHandler> Handlers
        {
            get
            {
                lock (handlers)
                {
                    // The copy lets callers loop over it while another thread registers, without
                    // the loop failing.
                    return handlers.ToList();
                }
            }
        }
    }
}
