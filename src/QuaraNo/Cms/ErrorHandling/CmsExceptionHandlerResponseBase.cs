using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.ErrorHandling
{
    /// <summary>
    /// One handler of the exception chain: it may answer the exception (set Result and
    /// ExceptionHandled) or leave it to the next one.
    /// </summary>
    public abstract class CmsExceptionHandlerResponseBase
    {
        public abstract void OnException(CmsRequestContext requestContext, ExceptionContext context);

        /// <summary>
        /// The HTTP status of the exception: a CMS exception's own, else 500.
        /// </summary>
        protected virtual int GetStatusCode(Exception exception)
        {
            return (exception as CmsExceptionBase)?.StatusCode ?? StatusCodes.Status500InternalServerError;
        }
    }
}
