/*
 * The source of every authorization model, with its roles and children, and the Save that creates
 * or changes one.
 */
using System.Collections.Generic;

namespace QuaraNo.Cms.Authentication
{
    public interface ICmsAuthorizationService
    {
        /// <summary>
        /// All authorizations with their roles and children.
        /// </summary>
        CmsAuthorizationCollection Current { get; }

        CmsAuthorizationModel Save(CmsRequestContext requestContext, CmsAuthorizationViewModel model);
    }

    public class CmsAuthorizationCollection
    {
        /// <summary>
        /// Starts empty rather than null, though the setter can replace it.
        /// </summary>
        public List<CmsAuthorizationModel> List { get; set; } = new List<CmsAuthorizationModel>();
    }
}
