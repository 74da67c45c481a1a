using System;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// The portal's stylesheets; CmsKnownDebugScripts replaces it in Development.
    /// </summary>
    public class CmsKnownScripts
    {
        public virtual string VirtualPathPortalCss => "~/Asset/css/portal.css";
        public virtual string VirtualPathPortalIconFontCss => "~/Asset/css/icons.css";
    }

    /// <summary>
    /// The same files with a start-time query, so a browser fetches them again after a restart.
    /// </summary>
    public class CmsKnownDebugScripts : CmsKnownScripts
    {
        private static readonly string version = "?v=" + DateTime.UtcNow.Ticks;

        public override string VirtualPathPortalCss => base.VirtualPathPortalCss + version;
        public override string VirtualPathPortalIconFontCss => base.VirtualPathPortalIconFontCss + version;
    }
}
