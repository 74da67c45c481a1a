namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// What handed out a tracked url (cms_track_urls.source).
    /// </summary>
    public enum TrackExternalUrlSource
    {
        ArticleRandomUrl = 1,
    }
}
