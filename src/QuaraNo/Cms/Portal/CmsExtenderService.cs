/*
 * Keeps tab extensions per view location in a concurrent map, and each location's list is locked
 * before it is read or changed. AddTabExtension creates a location's list on first use and appends
 * to it. GetTabExtensions returns a copy, so callers can enumerate it while other threads keep
 * adding.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace QuaraNo.Cms.Portal
{
    public class CmsExtenderService : ICmsExtenderService
    {
        protected readonly ConcurrentDictionary<CmsExtenderViewLocation, List<CmsTabExtension>> _tabs = new();

        /// <summary>
        /// The tabs of a location in the order they were added; empty when there are none.
        /// </summary>
        public virtual List<CmsTabExtension> GetTabExtensions(CmsExtenderViewLocation location)
        {
            if (!_tabs.TryGetValue(location, out var list)) return new List<CmsTabExtension>();

            lock (list)
            {
                return list.ToList();
            }
        }

        public virtual void AddTabExtension(CmsExtenderViewLocation location, CmsTabExtension extension)
        {
            var list = _tabs.GetOrAdd(location, _ => new List<CmsTabExtension>());

            lock (list)
            {
                list.Add(extension);
            }
        }
    }
}
