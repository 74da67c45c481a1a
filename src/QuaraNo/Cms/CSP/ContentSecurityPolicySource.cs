namespace QuaraNo.Cms.CSP
{
    /// <summary>
    /// The base source of a directive: none ('none'), self ('self') or any ('*').
    /// </summary>
    public enum ContentSecurityPolicySource
    {
        None,
        Self,
        Any
    }
}
