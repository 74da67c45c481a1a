using System;

namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// Makes an action a portal page: a menu entry in its Group, or a tab of its Tabgroup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class PortalNodeAttribute : Attribute, ICmsPortalNodeAttribute
    {
        public string Name { get; set; }

        /// <summary>
        /// Position within the menu section or tab group; 0 means none.
        /// </summary>
        public int Order { get; set; }

        public FancyButtonIcon Icon { get; set; }

        public CmsPageGroup Group { get; set; }

        /// <summary>
        /// Left out of the menu; still a tab of its tab group.
        /// </summary>
        public bool Hide { get; set; }

        public string Tabgroup { get; set; }
    }
}
