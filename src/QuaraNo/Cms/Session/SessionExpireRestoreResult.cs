namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// The 401 answer of an AJAX request on an expired session: the rendered restore view, the
    /// "sre" key to restore with and, with auto-restore on, the restore URL.
    /// </summary>
    public class SessionExpireRestoreResult : VerboseResponseResult
    {
        public string RestoreUrl { get; set; }
        public string ExpireHtml { get; set; }
        public string sre { get; set; }
    }
}
