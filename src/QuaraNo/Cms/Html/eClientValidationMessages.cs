namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// Messages the client shows for failures it detects itself (app.messages.&lt;name&gt;).
    /// </summary>
    public enum eClientValidationMessages
    {
        UnknownError,
        XMLHttpRequestError,
    }
}
