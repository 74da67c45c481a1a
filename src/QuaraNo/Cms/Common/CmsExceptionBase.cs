using System;
using QuaraNo.Common;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// Base of the exceptions the CMS turns into an HTTP answer: StatusCode is the HTTP status, and
    /// LocalizationKey (when set) names the CmsMessages text shown to the visitor.
    /// </summary>
    public abstract class CmsExceptionBase : Exception
    {
        public CmsExceptionBase()
        {
        }

        public CmsExceptionBase(HttpStatusCodes statusCode)
        {
            StatusCode = (int)statusCode;
        }

        public CmsExceptionBase(HttpStatusCodes statusCode, string message)
            : base(message)
        {
            StatusCode = (int)statusCode;
        }

        public int? StatusCode { get; protected set; }

        public string LocalizationKey { get; protected set; }
    }
}
