using Microsoft.Extensions.Configuration;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common
{
    /// <summary>
    /// The entity provider settings of the configuration section "EntityProvider":
    /// ConnectionString, EntityDataProviderType and UseEnvironment.
    /// </summary>
    public class CmsEntityProviderHandlerSettings : EntityProviderHandlerSettings
    {
        public CmsEntityProviderHandlerSettings(IConfiguration configuration)
        {
            var section = configuration.GetSection("EntityProvider");
            ConnectionString = section["ConnectionString"];
            EntityDataProviderType = section["EntityDataProviderType"];
            UseEnvironment = bool.TryParse(section["UseEnvironment"], out var useEnvironment) && useEnvironment;
        }
    }
}
