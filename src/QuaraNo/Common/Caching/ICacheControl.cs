namespace QuaraNo.Common.Caching
{
    /// <summary>
    /// A service holding cached data that can be dropped on request; the next read rebuilds it.
    /// </summary>
    public interface ICacheControl
    {
        void ForceUpdate();
    }
}
