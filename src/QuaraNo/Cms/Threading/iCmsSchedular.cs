using System;
using System.Collections.Generic;

namespace QuaraNo.Cms.Threading
{
    /// <summary>
    /// Runs the saved schedules; it starts when it is built.
    /// </summary>
    public interface iCmsSchedular
    {
        /// <summary>
        /// The saved schedules (active or not) that run the given CmsSchedularInstance type, each
        /// with its interval (a child with its parent's); null for a null type.
        /// </summary>
        List<CmsSchedularInstanceModel> HasInstances(Type type);
    }
}
