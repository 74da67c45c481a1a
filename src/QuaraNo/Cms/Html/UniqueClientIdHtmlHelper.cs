namespace QuaraNo.Cms.Html
{
    public static class UniqueClientIdHtmlHelper
    {
        /// <summary>
        /// An element id unique on the page (CmsRequestContext.UniqueClientId).
        /// </summary>
        public static string UniqueClientId(CmsRequestContext requestContext)
        {
            return requestContext.UniqueClientId();
        }
    }
}
