using System;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Activities;
using QuaraNo.Cms.Common;
using QuaraNo.Common;

namespace QuaraNo.Cms.Portal.Controllers
{
    /// <summary>
    /// Model passed to error pages.
    /// </summary>
    public class CmsErrorViewModel
    {
        /// <summary>
        /// Exception and StackTrace are both optional, so a page may show only Error or StatusCode.
        /// </summary>
        public Exception? Exception { get; set; }
        public string? Error { get; set; }

        /// <summary>
        /// The http status code related to this error.
        /// </summary>
        public HttpStatusCodes? StatusCode { get; set; }
        public string? StackTrace { get; set; }

        /// <summary>
        /// Original url of request
        /// </summary>
        public string? SourceUrl { get; set; }
    }
}
