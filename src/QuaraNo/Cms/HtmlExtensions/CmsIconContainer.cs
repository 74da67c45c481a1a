using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraNo.Cms.HtmlExtensions
{
    /// <summary>
    /// The icons a node or menu entry can carry: the code of each FancyButtonIcon with its name.
    /// </summary>
    public class CmsIconContainer
    {
        public Dictionary<int, string> IconList()
        {
            return Enum.GetValues<FancyButtonIcon>().Distinct().ToDictionary(i => (int)i, i => i.ToString());
        }
    }
}
