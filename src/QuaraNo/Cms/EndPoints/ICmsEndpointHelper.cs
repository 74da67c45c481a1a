using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace QuaraNo.Cms.EndPoints
{
    /// <summary>
    /// Describes the urls of the site: services register what they add (the site structure adds
    /// its nodes), and the actions of the controllers can be added.
    /// </summary>
    public interface ICmsEndpointHelper
    {
        void Register(Action<SiteDescriptionModel, CmsRequestContext, IUrlHelper> addUrls);

        /// <summary>
        /// The description built by every registered service.
        /// </summary>
        SiteDescriptionModel Describe(CmsRequestContext requestContext, IUrlHelper urlHelper);

        void AddFromActionDescriptorCollection(SiteDescriptionModel model, IActionDescriptorCollectionProvider actionDescriptorCollectionProvider, CmsRequestContext requestContext, IUrlHelper urlHelper);
    }
}
