namespace QuaraNo.Cms.Browser
{
    /// <summary>
    /// The browser of a request, read from its user agent.
    /// </summary>
    public class CmsBrowserInfo
    {
        public string Family { get; set; }
        public string Version { get; set; }
    }
}
