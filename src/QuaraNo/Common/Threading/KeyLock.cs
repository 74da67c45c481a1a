using System.Collections.Concurrent;
using Microsoft.Extensions.Hosting;

namespace QuaraNo.Common.Threading
{
    /// <summary>
    /// One monitor per key. Monitors are re-entrant, so an action may call another locked action
    /// for the same key on the same thread without deadlocking. Registered as the open generic
    /// singleton for ILock&lt;,&gt;.
    /// </summary>
    public class KeyLock<TEntity, TKey> : ILock<TEntity, TKey>
    {
        private readonly ConcurrentDictionary<TKey, object> _locks = new();
        private readonly IHostApplicationLifetime _lifetime;

        public KeyLock(IHostApplicationLifetime lifetime = null)
        {
            _lifetime = lifetime;
        }

        public virtual TimeSpan DefaultTimeout { get; } = TimeSpan.FromSeconds(30);

        public virtual void LockedAction(TKey key, Action<CancellationToken> action)
        {
            Run(key, Timeout.InfiniteTimeSpan, action);
        }

        public virtual void DefaultWaitForLock(TKey key, Action<CancellationToken> action)
        {
            Run(key, DefaultTimeout, action);
        }

        protected virtual void Run(TKey key, TimeSpan timeout, Action<CancellationToken> action)
        {
            ArgumentNullException.ThrowIfNull(action);

            var lockObject = _locks.GetOrAdd(key, _ => new object());
            var taken = false;
            try
            {
                Monitor.TryEnter(lockObject, timeout, ref taken);
                if (!taken)
                {
                    throw new TimeoutException($"Lock on {typeof(TEntity).Name} {key} not acquired within {timeout}");
                }

                // The token tells the action that the application is stopping.
                action(_lifetime?.ApplicationStopping ?? CancellationToken.None);
            }
            finally
            {
                if (taken) Monitor.Exit(lockObject);
            }
        }
    }
}
