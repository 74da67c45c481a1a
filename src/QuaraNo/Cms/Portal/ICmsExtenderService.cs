using System.Collections.Generic;

namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// Holds the extra tabs other parts of the application add to portal pages.
    /// </summary>
    public interface ICmsExtenderService
    {
        List<CmsTabExtension> GetTabExtensions(CmsExtenderViewLocation location);

        void AddTabExtension(CmsExtenderViewLocation location, CmsTabExtension extension);
    }
}
