namespace QuaraNo.Common.Threading
{
    /// <summary>
    /// Runs actions one at a time per key of an entity type. TEntity only separates the locks of
    /// different entity types; the same key of the same type shares one lock application-wide.
    /// </summary>
    public interface ILock<TEntity, TKey>
    {
        /// <summary>
        /// Waits as long as needed for the key's lock, then runs the action.
        /// </summary>
        void LockedAction(TKey key, Action<CancellationToken> action);

        /// <summary>
        /// Waits at most the default timeout (30 seconds) for the key's lock, then runs the
        /// action; throws a TimeoutException when the lock stays taken.
        /// </summary>
        void DefaultWaitForLock(TKey key, Action<CancellationToken> action);
    }
}
