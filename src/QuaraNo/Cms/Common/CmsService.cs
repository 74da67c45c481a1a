using System;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// The CMS itself as a service: it reports the application on the About page.
    /// </summary>
    public class CmsService : ICmsService, ICmsServiceAbout
    {
        public object CmsAbout(IServiceProvider serviceProvider)
        {
            var applicationInfo = serviceProvider.GetService<CmsApplicationInfo>();

            return new
            {
                applicationInfo?.AppID,
                applicationInfo?.Version,
                applicationInfo?.ApplicationProfile
            };
        }
    }
}
