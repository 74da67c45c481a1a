using System;

namespace QuaraNo.Cms
{
    /// <summary>
    /// View settings of one request: layout, body class, page flags and, on an error, the exception
    /// with its status and URL for the error page.
    /// </summary>
    public class CmsViewHelper
    {
        public string Layout { get; set; }
        public string BodyClass { get; set; }

        public bool DisableIndexing { get; set; }
        public bool DisableCaching { get; set; }
        public bool DisableTracking { get; set; }
        public bool DisableSocialMedia { get; set; }
        public bool PortalLayoutHideNavigation { get; set; }

        public Exception Exception { get; set; }
        public int? StatusCode { get; set; }
        public string RequestedUrl { get; set; }
    }
}
