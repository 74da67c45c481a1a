/*
 * Builds a description of the site by running every registered callback on a new
 * SiteDescriptionModel. Each callback adds its own URLs. AddFromActionDescriptorCollection is one
 * such source, listing every controller action with its URL. Registration may happen at any time:
 * Describe works on a copy of the list taken under the lock, and runs the callbacks outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Controllers;

namespace QuaraNo.Cms.EndPoints
{
    public class CmsEndpointHelper : ICmsEndpointHelper
    {
        /// <summary>
        /// Guarded by a lock on the list itself in Register and Describe.
        /// </summary>
        protected readonly List<Action<SiteDescriptionModel, CmsRequestContext, IUrlHelper>> _registrations = new();

        public CmsEndpointHelper(CmsApplicationInfo applicationInfo)
        {
            ApplicationInfo = applicationInfo;
        }

        public CmsApplicationInfo ApplicationInfo { get; }

        public virtual void Register(Action<SiteDescriptionModel, CmsRequestContext, IUrlHelper> addUrls)
        {
            lock (_registrations)
            {
                _registrations.Add(addUrls);
            }
        }

        public virtual SiteDescriptionModel Describe(CmsRequestContext requestContext, IUrlHelper urlHelper)
        {
            var model = new SiteDescriptionModel
            {
                Created = DateTime.Now,
                Version = ApplicationInfo?.Commit,
            };

            List<Action<SiteDescriptionModel, CmsRequestContext, IUrlHelper>> registrations;
            lock (_registrations)
            {
                // Callbacks run on this copy, so a Register during Describe doesn't change the
                // list being walked. It takes effect on the next call.
                registrations = _registrations.ToList();
            }

            // Callbacks run in registration order, all writing to the same model.
            foreach (var addUrls in registrations)
            {
                addUrls(model, requestContext, urlHelper);
            }

            return model;
        }

        /// <summary>
        /// Adds every controller action with the url it is reached by; attribute routes with
        /// parameters are given by their template.
        /// </summary>
        public virtual void AddFromActionDescriptorCollection(SiteDescriptionModel model, IActionDescriptorCollectionProvider actionDescriptorCollectionProvider, CmsRequestContext requestContext, IUrlHelper urlHelper)
        {
            foreach (var action in actionDescriptorCollectionProvider.ActionDescriptors.Items.OfType<ControllerActionDescriptor>())
            {
                var template = action.AttributeRouteInfo?.Template;
                // An attribute route like "api/items/{id}" becomes "/api/items/{id}", placeholders
                // kept. Other actions get their URL from the URL helper.
                var url = template != null
                    ? "/" + template.TrimStart('/')
                    : urlHelper.Action(action.ActionName, action.ControllerName);

                model.Urls.Add(new SiteDescriptionUrlModel
                {
                    Title = $"{action.ControllerName}.{action.ActionName}",
                    Url = url,
                    Source = SiteDescriptionUrlSource.Action,
                    AjaxRequest = action.EndpointMetadata.OfType<AjaxRequestAttribute>().Any(),
                });
            }
        }
    }
}
