namespace QuaraNo.Cms.Resources
{
    /// <summary>
    /// The texts shown to visitors (CmsMessages.resx, one file per culture), read through
    /// IStringLocalizer&lt;CmsMessages&gt; or RequestContext.CmsMessages(key).
    /// </summary>
    public class CmsMessages
    {
    }
}
