/*
 * Provides abstract listener bases that tie a broker subscription to a cached method result whose
 * dependencies are entity fields. Each received message clears the entire cache through
 * ForceUpdate, and its content is never read. The one-type form caches a List<T> and listens for
 * T. The two-type form caches T and listens for a separate message type M. Subclasses read and
 * fill the protected cache field.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Hosting;
using QuaraNo.Common.Caching;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Common.MessageBroker
{
    public abstract class CacheWithCmsMessageBrokerListener<T> : CmsMessageBrokerListener<T> where T : class, new()
    {
        protected CacheMethodOutput<List<T>> cache;
        public CacheWithCmsMessageBrokerListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker, iEntityField lastModifiedField) : base(applicationLifetime, broker)
        {
            // The single field is wrapped in a one-element list, so the dependencies have the same
            // shape as in the list constructor.
            cache = new CacheMethodOutput<List<T>> { Dependencies = new List<iEntityField> { lastModifiedField } };
        }
        public CacheWithCmsMessageBrokerListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker, List<iEntityField> lastModifiedFields) : base(applicationLifetime, broker)
        {
            // The caller's list itself is assigned, not a copy of it.
            cache = new CacheMethodOutput<List<T>> { Dependencies = lastModifiedFields };
        }
        public override void ForceUpdate(T item)
        {
            // The cache is assigned only after the base constructors have started the listening
            // loop and set onMessage, so a message that arrives earlier finds cache null.
            cache?.ForceUpdate();
        }
    }
    public abstract class CacheWithCmsMessageBrokerListener<T, M> : CmsMessageBrokerListener<M> where T : class, new() where M : class, new()
    {
        protected CacheMethodOutput<T> cache;
        public CacheWithCmsMessageBrokerListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker, iEntityField lastModifiedField) : base(applicationLifetime, broker)
        {
            cache = new CacheMethodOutput<T> { Dependencies = new List<iEntityField> { lastModifiedField } };
        }
        public CacheWithCmsMessageBrokerListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker, List<iEntityField> lastModifiedFields) : base(applicationLifetime, broker)
        {
            cache = new CacheMethodOutput<T> { Dependencies = lastModifiedFields };
        }
        public override void ForceUpdate(M item)
        {
            cache?.ForceUpdate();
        }
    }
}
