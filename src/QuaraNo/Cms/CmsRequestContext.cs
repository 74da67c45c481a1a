using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Everything one request (or one piece of background work) runs with: its services, domain,
    /// session, account and a typed per-request storage. Registered scoped; the HTTP request gets a
    /// RequestHelper, work outside a request a plain context.
    /// </summary>
    public class CmsRequestContext : IDisposable
    {
        private readonly Dictionary<Type, object> storage = new Dictionary<Type, object>();

        public CmsRequestContext(IServiceProvider services)
        {
            Services = services;
        }

        /// <summary>
        /// The services of the request scope.
        /// </summary>
        public IServiceProvider Services { get; protected set; }

        public IDomainEntity Domain { get; set; }

        public IDomainDnsEntity DomainDns { get; set; }

        /// <summary>
        /// The signed-in account, or null.
        /// </summary>
        public iAccountModel Account { get; set; }

        public CmsEntitySession Session { get; set; }

        /// <summary>
        /// The view settings of this request (layout, flags, error data).
        /// </summary>
        public CmsViewHelper ViewHelper => GetService<CmsViewHelper>();

        /// <summary>
        /// The service, or null when it is not registered.
        /// </summary>
        public T GetService<T>()
        {
            return Services == null ? default : Services.GetService<T>();
        }

        public object GetService(Type type)
        {
            return Services?.GetService(type);
        }

        /// <summary>
        /// The stored object of type T; created by <paramref name="create"/> on first use.
        /// </summary>
        public T Storage<T>(Func<T> create)
        {
            lock (storage)
            {
                if (storage.TryGetValue(typeof(T), out var value))
                {
                    return (T)value;
                }
            }

            var created = create();
            lock (storage)
            {
                storage[typeof(T)] = created;
            }

            return created;
        }

        /// <summary>
        /// Stores the object as the one of type T.
        /// </summary>
        public T Storage<T>(T value)
        {
            lock (storage)
            {
                storage[typeof(T)] = value;
            }

            return value;
        }

        /// <summary>
        /// The stored object of type T, or default when none is stored.
        /// </summary>
        public T Storage<T>()
        {
            lock (storage)
            {
                return storage.TryGetValue(typeof(T), out var value) ? (T)value : default;
            }
        }

        public virtual void Dispose()
        {
            lock (storage)
            {
                storage.Clear();
            }
        }
    }
}
