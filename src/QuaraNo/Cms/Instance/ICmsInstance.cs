using System;

namespace QuaraNo.Cms.Instance
{
    /// <summary>
    /// This running process of the CMS: its id, host and start time.
    /// </summary>
    public interface ICmsInstance
    {
        Guid Id { get; }
        string Hostname { get; }
        DateTime Startup { get; }
        CmsInstanceState Current { get; }
    }

    public enum CmsInstanceState
    {
        Starting,
        Running,
        Stopping
    }
}
