using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace QuaraNo.Cms.Portal.Logging
{
    /// <summary>
    /// The application log as the portal's own code names it (Logging.ApplicationLogging inside
    /// QuaraNo.Cms.Portal); it writes the same log table.
    /// </summary>
    public class ApplicationLogging : QuaraNo.Cms.Logging.ApplicationLogging
    {
        public ApplicationLogging(IHttpContextAccessor httpContextAccessor, ILogger<QuaraNo.Cms.Logging.ApplicationLogging> logger)
            : base(httpContextAccessor, logger)
        {
        }
    }
}
