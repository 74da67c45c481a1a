namespace QuaraNo.Cms.Entities
{
    /// <summary>
    /// What a node is. Stored as a number in node.content_type. NONE, REDIRECT and ARTICLES_HTML
    /// are older spellings of None, Redirect and Regular (a page with an HTML article).
    /// </summary>
    public enum eNodeContentType
    {
        None = 0,
        Container = 1,
        Regular = 2,
        Article = 3,
        List = 4,
        UrlList = 5,
        Url = 6,
        Node = 7,
        Link = 8,
        LinkToNode = 9,
        Hyperlink = 10,
        Redirect = 11,
        Action = 12,
        MvcUrl = 13,
        View = 14,
        Alias = 15,
        Reference = 16,
        Child = 17,
        AdminLink = 18,
        Windlist = 19,
        Asset = 20,
        Category = 21,
        DynamicContent = 22,
        Filesystem = 23,
        Robots = 24,
        Search = 25,
        Cron = 26,
        Domain = 27,
        LOCALIZATION = 28,

        NONE = None,
        REDIRECT = Redirect,
        ARTICLES_HTML = Regular,
    }

    /// <summary>
    /// Publication state of a node. Active is the live state; Activated, Online, Publish,
    /// Published and CHECKED_IN are the other spellings the code uses for it.
    /// </summary>
    public enum eNodeState
    {
        Active = 1,
        MODIFIED = 2,

        Activated = Active,
        Online = Active,
        Publish = Active,
        Published = Active,
        CHECKED_IN = Active,
    }

    /// <summary>
    /// The use of a node view. Content is View (a node's content view), Page is Layout and Script
    /// is ActionUrl (an action url).
    /// </summary>
    public enum eNodeViewType
    {
        View = 1,
        Layout = 2,
        ActionUrl = 3,
        REDIRECT = 4,
        Error = 5,
        Success = 6,

        Content = View,
        Page = Layout,
        Script = ActionUrl,
    }

    /// <summary>
    /// The format of a node's article text.
    /// </summary>
    public enum eNodeArticleFormat
    {
        Html = 1,
        Markdown = 2,
        Text = 3,
        XHtml = 4,
        XDoc = 5,
    }

    /// <summary>
    /// Which part of an image a thumbnail keeps when it is cropped.
    /// </summary>
    public enum eThumbnailGravity
    {
        Center = 0,
        North = 1,
        NorthEast = 2,
        East = 3,
        SouthEast = 4,
        South = 5,
        SouthWest = 6,
        West = 7,
        NorthWest = 8,
    }
}
