/*
 * Extends the portal startup so one node Lucene mutation tracker is registered as a singleton and
 * handed to the mutation handler middleware, which is wired in before the base pipeline.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection.Extensions;
using QuaraNo.Cms;
using QuaraNo.Cms.Media;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Imaging;
using QuaraNo.Cms.Signals;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Cms.Portal.Nodes;

namespace QuaraNo.Cms.Portal
{
    public class TestPortalStartupBase : PortalStartupBase
    {
        public TestPortalStartupBase(IWebHostEnvironment env, IConfiguration configuration)
            : base(env, configuration)
        {
        }

        public override void ConfigureServices(IServiceCollection services)
        {
            base.ConfigureServices(services);
            // Registered here so that Configure can later resolve it from the application
            // services.
            services.AddSingleton<NodeLuceneMutationTracker>();
        }
        
        public override void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            var serviceProvider = app.ApplicationServices;
            // Being a singleton, this is the same instance the container hands out everywhere
            // else.
            var nodeMutationTracker = serviceProvider.GetService<NodeLuceneMutationTracker>();

            app.UseMutationHandlerMiddleware(container=>
            {
                container.Register(nodeMutationTracker);
            });
            
            // Runs after the middleware setup, so the mutation handler sits ahead of the base
            // pipeline's components.
            base.Configure(app, env, loggerFactory);
        }
    }
}
