/*
 * Scheduled check of offline view rendering. It stores a timestamp string in the request context,
 * renders a test view to a string and throws unless the output equals that value, then logs the
 * moment.
 */
using System;
using QuaraNo.Cms.Threading;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Portal.Common
{
    public class TestRenderViewSchedular:CmsSchedularInstance
    {
        public void Execute(CmsRequestContext requestContext, DateTime moment)
        {
            string value = DateTime.Now.ToTimestamp().ToString();

            requestContext.Storage(new TestRenderViewModel { Value = value });
            
            string response = requestContext.GetService<IViewRenderService>().RenderToString("~/Portal/Views/CmsTest/CmsOfflineRenderTest.cshtml");

            // The comparison is exact, so any extra text the view emits makes the check fail.
            if(response!=value)
                throw new Exception("Test render failed");

            requestContext.Logging().Log("TestRenderViewSchedular", $"The schedular was executed with moment {moment}");
        }  
    }
    
}
