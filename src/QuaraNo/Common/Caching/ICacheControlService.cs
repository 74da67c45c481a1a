namespace QuaraNo.Common.Caching
{
    /// <summary>
    /// Finds the registered services that implement <see cref="ICacheControl"/> and resets them.
    /// </summary>
    public interface ICacheControlService
    {
        /// <summary>
        /// Calls ForceUpdate on every registered ICacheControl service.
        /// </summary>
        void ForceUpdate(IServiceProvider serviceProvider);

        /// <summary>
        /// The registered service types whose implementation is an ICacheControl.
        /// </summary>
        List<Type> GetCacheControlTypes();
    }
}
