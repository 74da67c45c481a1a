/*
 * Dashboard controller that demands the AUTHORIZED role for the whole class; it declares no
 * actions of its own, so anything it serves comes from PortalControllerBase.
 */
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Controllers;
using QuaraNo.Cms.Entities;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.MonitorExecution;
using QuaraNo.Cms.Requests;

namespace QuaraNo.Cms.Portal.Controllers
{
    #pragma warning disable CS1591

    [AuthorizationRequired(CmsAuthorizationRoles.AUTHORIZED)]
    public class CmsDashboardController : PortalControllerBase
    {
        public CmsDashboardController(CmsRequestContext requestContext) : base(requestContext)
        {

        }
    }
#pragma warning restore CS1591
}
