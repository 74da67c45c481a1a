using System;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// A service of the CMS listed on the About page.
    /// </summary>
    public interface ICmsService
    {
    }

    /// <summary>
    /// A service that adds its own data to the About page.
    /// </summary>
    public interface ICmsServiceAbout
    {
        object CmsAbout(IServiceProvider serviceProvider);
    }
}
