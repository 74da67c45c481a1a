namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// A singleton service built at start rather than on its first use.
    /// </summary>
    public interface ICmsInstantiateOnStartup
    {
    }
}
