/*
 * Sets up a CMS portal web app on ASP.NET Core, building on CmsStartupBase. The service methods
 * each call the base first, then register the portal's singletons and scoped helpers: views,
 * nodes, RSS, sitemap, login, SMTP, exception handlers and the entity provider factory. Configure
 * then builds the request pipeline in a fixed order of timed steps. Add-on types implementing
 * ICmsConfigureMiddleware or ICmsConfigureExtenders are found by reflection. Each is taken from
 * the container, or built with Activator if it isn't registered. The last steps set the default
 * content security policy and resolve the scheduler.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Account;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Cms.CSP;
using QuaraNo.Cms.ErrorHandling;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Portal.Common;
using QuaraNo.Cms.Portal.Common.Dashboard;
using QuaraNo.Cms.Portal.Common.ExceptionHandling;
using QuaraNo.Cms.Portal.Common.Nodes;
using QuaraNo.Cms.Portal.Common.PortalHelper;
using QuaraNo.Cms.Portal.Common.Rss;
using QuaraNo.Cms.Portal.Common.ServiceWorker;
using QuaraNo.Cms.Portal.Controllers;
using QuaraNo.Cms.Portal.Domain;
using QuaraNo.Cms.Portal.Logging;
using QuaraNo.Cms.Portal.Nodes;
using QuaraNo.Cms.Requests;
using QuaraNo.Cms.Signals;
using QuaraNo.Cms.Threading;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Cms.Validation;
using QuaraNo.Common;
using QuaraNo.Common.IO;
using QuaraNo.Common.Mail;
using QuaraNo.Common.Schedular;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal
{
    public class PortalStartupBase : CmsStartupBase
    {
        /// <summary>
        /// One hour: 1 * 60 * 60 = 3600 seconds.
        /// </summary>
        private const int defaultCacheDurationInSeconds = 1 * 60 * 60;

        public PortalStartupBase(IWebHostEnvironment env, IConfiguration configuration)
           : base(env, configuration)
        { }

        public override void ConfigureServices(IServiceCollection services)
        {
            base.ConfigureServices(services);
            services.AddSingleton<PortalEvents>();
            services.AddCmsValidator().AddSingleton<CmsAboutService>();
            services.AddSingleton<ICmsAcceptCookieService, CmsAcceptCookieService>();
            services.AddScoped<CmsAcceptCookieModel>(s => s.GetService<ICmsAcceptCookieService>()?.GetCurrent(s.GetService<CmsRequestContext>()));
            // Only OSX and Windows register the socket listener service; on any other value of
            // OS.Current nothing is added.
            switch (OS.Current)
            {
                case OS.RunningOS.OSX:
                case OS.RunningOS.Windows:
                    services.AddSingleton<Common.CmsSocketListenerService>();
                    break;
            }
        }
        public override void ConfigureCmsCustom(IServiceCollection services)
        {
            // Development resolves CmsKnownScripts as the debug variant; other environments use
            // the plain class. Both choices are registered before the base method runs.
            if (Environment.IsDevelopment())
            {
                services.AddSingleton<CmsKnownScripts, CmsKnownDebugScripts>();
            }
            else
            {
                services.AddSingleton<CmsKnownScripts, CmsKnownScripts>();
            }
            base.ConfigureCmsCustom(services);
        }
        public override void ConfigureServicesCms(IServiceCollection services)
        {
            base.ConfigureServicesCms(services);
            services.AddTransient<ICmsNodeNavigationListRenderer, CmsNodeNavigationListRenderer>();
            services.AddSingleton<ICmsServiceWorkerService, CmsServiceWorkerService>();
            services.AddSingleton<ICmsServiceWorkerSettings, CmsServiceWorkerSettings>();
            services.AddSingleton<ICmsLoginService, CmsLoginService>();
            services.AddSingleton<SchedularHelper>();
            services.AddSingleton<QuaraNo.Cms.Lucene.LuceneHelper>();
            // Each scope gets its own CmsViewHelper, built by the singleton CmsViewHelperService
            // from that scope's provider. The factory runs only at resolution, so registering
            // CmsViewHelperService on the next line is early enough.
            services.AddScoped<CmsViewHelper>(s => s.GetRequiredService<CmsViewHelperService>().CreateNewHelper(s));
            services.AddSingleton<CmsViewHelperService>();
            // Forwards ICmsViewHelperDefaults to the CmsDefaultViews singleton, so both service
            // types resolve to the same instance.
            services.AddSingleton<ICmsViewHelperDefaults>(s => s.GetService<CmsDefaultViews>());
            services.AddSingleton<CmsDefaultViews>();
            services.AddTransient<ClientValidationMessages>();
            services.AddScoped<SelectListHelper>();
            services.AddSingleton<PortalCmsRequestExceptionErrorPageHandler>();
            services.AddSingleton<PortalCmsResponseTypeHandler>();
            services.AddSingleton<PortalCmsSessionExpireHelper>();
            services.AddSingleton<PortalCmsAjaxSessionExpiredExceptionResponseHandler>();
            services.AddSingleton<CmsCachedIRouter>();
            services.AddTransient<RssContentParser>();
            services.AddSingleton<ICmsRssFeedService, CmsRssFeedService>();
            services.AddSingleton<SitemapService>();
            services.AddSingleton<NodeFormDataCache>();
            services.AddSingleton<NodeLuceneMutationTracker>();
            services.AddSingleton<Common.Nodes.IListNodeService, Common.Nodes.ListNodeService>();
            services.AddSingleton<NodeHelper>();
            services.AddSingleton<Common.Nodes.ICmsSiteNodeRoute, CmsSiteNodeRoute>();
            services.AddSingleton<ICmsRedirectNodeCache, CmsRedirectNodeCache>();
            services.AddSingleton<ICmsSiteDefaultNodeRoute, CmsSiteDefaultNodeRoute>();
            services.AddSingleton<iCmsDashboardService, CmsDashboardService>();
            services.AddSingleton<LogViewHelper>();
            services.AddSingleton<CmsService>();

            services.AddSingleton<Domain.DomainHelper>();

            // The node service is a singleton, but its view helper is scoped and so is rebuilt per
            // request scope.
            services.AddSingleton<ICmsPortalNodeService, CmsPortalNodeService>()
                .AddScoped<ICmsPortalNodeView, CmsPortalNodeViewHelper>();
            services.AddSingleton<ICmsExtenderService, CmsExtenderService>();

            // These are virtual hooks, so subclasses can replace the SMTP setup or add request
            // logging without overriding this whole method.
            ConfigureServicesSmtpService(services);
            ConfigureServiceRequestLogging(services);
            services.AddSignalHandler();
        }

        /// <summary>
        /// Empty by default; nothing registers request logging unless a subclass overrides this.
        /// </summary>
        public virtual void ConfigureServiceRequestLogging(IServiceCollection services)
        {

        }

        /// <summary>
        /// The default registration pairs SmtpSettings with the MailKit-based sender.
        /// </summary>
        public virtual void ConfigureServicesSmtpService(IServiceCollection services)
        {
            services.AddSingleton<ISmtpSettings, SmtpSettings>();
            services.AddSingleton<ISmtpService, MailkitSmtpService>();
        }

        /// <summary>
        /// Does not call the base method, so only these two registrations come from here. The
        /// handler is built lazily, on first resolution of IEntityProviderHandler.
        /// </summary>
        public override void ConfigureServicesEntityHelper(IServiceCollection services)
        {
            services.AddSingleton<EntityProviderHandlerSettings>();
            services.AddSingleton<IEntityProviderHandler>((s) =>
            {
                var settings = new Common.CmsEntityProviderHandlerSettings(Configuration);
                var logger = s.GetService<ILogger<IEntityProviderHandler>>();
                // When UseEnvironment is set, the provider type is looked up by name and taken
                // from the container or created through a parameterless constructor. It may then
                // overwrite the settings from environment values. If no type is found, the cast
                // fails, or UpdateSettingsFromEnvironment returns false, only a warning is logged
                // and the settings from configuration are used unchanged.
                if (settings.UseEnvironment)
                {
                    var type = EntityProviderHandler.GetType(settings.EntityDataProviderType);
                    var entityProvider = type != null
                        ? (s.GetService(type) ?? Activator.CreateInstance(type)) as IDBProviderFromEnvironment
                        : null;
                    if (entityProvider != null && entityProvider.UpdateSettingsFromEnvironment(settings))
                    {
                        if (logger != null) { logger.LogInformation("EntityProvider settings set by environment"); }
                    }
                    else if (logger != null) { logger.LogWarning("Failed to set entityProvider settings by environment"); }
                }

                // The handler is created and registered globally in every case, with or without
                // environment overrides.
                return new EntityProviderHandler(settings) { Logger = logger }.RegisterGlobal();
            });
        }

        /// <summary>
        /// Middleware runs in the order it is added, so this call order is the pipeline order.
        /// Whatever the base adds comes first, then the portal middleware, then routing, CORS and
        /// websockets. The pre-endpoint hooks and endpoints follow. Each step is wrapped in
        /// MeasureDuration under its own name.
        /// </summary>
        public override void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            base.Configure(app, env, loggerFactory);
            var applicationServices = app.ApplicationServices;
            var logger = applicationServices.GetService<ILogger<CmsStartupBase>>();
            MeasureDuration(logger, nameof(ConfigureMiddleware), () => ConfigureMiddleware(app, env, loggerFactory));
            MeasureDuration(logger, nameof(ConfigureRouting), () => ConfigureRouting(app));
            MeasureDuration(logger, nameof(ConfigureCors), () => ConfigureCors(app));
            MeasureDuration(logger, nameof(ConfigureWebsockets), () => ConfigureWebsockets(app, env, loggerFactory));
            MeasureDuration(logger, nameof(ConfigureBeforeEndpoints), () => ConfigureBeforeEndpoints(app));
            MeasureDuration(logger, nameof(EndpointRoutingApplicationBuilderExtensions.UseEndpoints), () => app.UseEndpoints(endpoints => ConfigureEndpoints(app, endpoints)));
            MeasureDuration(logger, nameof(ConfigureRouteCache), () => ConfigureRouteCache(app));
            MeasureDuration(logger, nameof(ConfigureResolveCmsConfigureExtenders), () => ConfigureResolveCmsConfigureExtenders(app, env, loggerFactory));
            MeasureDuration(logger, nameof(ConfigureExtender), () => ConfigureExtender(app, env, loggerFactory));
            MeasureDuration(logger, nameof(ConfigureDefaultCSP), () => ConfigureDefaultCSP(app, env, loggerFactory));
            // The resolved scheduler is discarded; resolving it here only forces its construction
            // during startup instead of on first use.
            MeasureDuration(logger, nameof(iCmsSchedular), () => applicationServices.GetService<iCmsSchedular>());
        }

        public virtual void ConfigureWebsockets(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory) { }

        public virtual void ConfigureMiddleware(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            var services = app.ApplicationServices;
            var logger = services.GetService<ILogger<PortalStartupBase>>();
            // Static files come first, so they can be served before the connection test, mutation,
            // request helper and localization middleware run.
            MeasureDuration(logger,$"{nameof(ConfigureMiddleware)}.{nameof(ConfigureStaticFiles)}", ()=>  ConfigureStaticFiles(app, env, loggerFactory));
            MeasureDuration(logger, $"{nameof(ConfigureMiddleware)}.{nameof(EntityHelperConnectionMiddlewareExtension.UseTestConnectionMiddleware)}", () => app.UseTestConnectionMiddleware());
            // The callback lets ConfigureMiddlewareMutationHandler fill the handler container,
            // which subclasses can extend.
            MeasureDuration(logger, $"{nameof(ConfigureMiddleware)}.{nameof(MutationHandlerMiddlewareExtensions.UseMutationHandlerMiddleware)}", () => app.UseMutationHandlerMiddleware((c) => ConfigureMiddlewareMutationHandler(app, c)));
            MeasureDuration(logger, $"{nameof(ConfigureMiddleware)}.{nameof(RequestHelperMiddlewareExtension.UseRequestHelperMiddleware)}", () => app.UseRequestHelperMiddleware());
            MeasureDuration(logger, $"{nameof(ConfigureMiddleware)}.{nameof(ConfigureMiddlewareLocalization)}", () => ConfigureMiddlewareLocalization(app, env, loggerFactory));

            //resolve and call the funcitons to use from client add ons
            var types = TypeResolveHelper.ResolveAssignableFrom<ICmsConfigureMiddleware>();
            if (!types.IsEmpty())
            {
                foreach (var type in types)
                {
                    MeasureDuration(logger, $"{nameof(ConfigureMiddleware)} for {type.Name}", ()=>((services.GetService(type) ?? Activator.CreateInstance(type)) as ICmsConfigureMiddleware)?.ConfigureMiddleware(app, env, loggerFactory));
                }
            }

            // Added last, so the signal handler middleware sits after every add-on middleware.
            MeasureDuration(logger, $"{nameof(ConfigureMiddleware)}.{nameof(SignalMiddlewareExtensions.UseSignalHandlerMiddleware)}", () => app.UseSignalHandlerMiddleware());
        }

        

        /// <summary>
        /// The base handlers are registered first, then the Lucene node tracker and the account
        /// handler, in that order.
        /// </summary>
        public override void ConfigureMiddlewareMutationHandler(IApplicationBuilder app, MutationHandlerContainer container)
        {
            base.ConfigureMiddlewareMutationHandler(app, container);
            container
                .Register(app.ApplicationServices.GetService<NodeLuceneMutationTracker>())
                .Register(app.ApplicationServices.GetService<IAccountMutationHandler>());
        }
        public override void ConfigureLogging(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            base.ConfigureLogging(app, env, loggerFactory);
            // Only when an ICmsExceptionHandler is registered does this add an exception handler
            // branch that hands each failed request to it.
            var cmsErrorHandler = app.ApplicationServices.GetService<ICmsExceptionHandler>();
            if (cmsErrorHandler != null)
            {
                app.UseExceptionHandler(options =>
                {
                    options.Run(async (context) =>
                    {
                        await cmsErrorHandler?.HandleException(context);
                    });
                });
            }
        }

        public override void ConfigureMaintenance(IServiceProvider serviceProvider)
        {
            base.ConfigureMaintenance(serviceProvider);
            var events = serviceProvider.GetService<CmsEvents>();
            // Each maintenance run clears stored password change requests using that run's request
            // context.
            events.OnMaintenanceRun += (requestContext) =>
            {
                Common.Activities.RequestPasswordChangeActivity.CleanUpDB(requestContext);
            };
        }

        public override void ConfigureErrorHandling(IApplicationBuilder app)
        {
            base.ConfigureErrorHandling(app);
            var applicationServices = app.ApplicationServices;
            var defaultViews = applicationServices.GetService<CmsDefaultViews>();
            // Unhandled exceptions and error status codes both re-execute the request against the
            // default error page path.
            app.UseExceptionHandler(defaultViews.ErrorPage);
            app.UseStatusCodePagesWithReExecute(defaultViews.ErrorPage);

            // Portal handlers are appended in a fixed order: AJAX session expiry, response type,
            // then the error page handler. This assumes ICmsExceptionHandler is registered, since
            // the result is used without a null check.
            applicationServices.GetService<ICmsExceptionHandler>().ExceptionHandlerContainer
                .Add(applicationServices.GetService<PortalCmsAjaxSessionExpiredExceptionResponseHandler>())
                .Add(applicationServices.GetService<PortalCmsResponseTypeHandler>())
                .Add(applicationServices.GetService<PortalCmsRequestExceptionErrorPageHandler>());
        }

        public virtual void ConfigureExtender(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory) { }

        /// <summary>
        /// Uses the same lookup as the middleware add-ons: container instance first, else
        /// Activator. A null or empty type list skips the loop.
        /// </summary>
        protected virtual void ConfigureResolveCmsConfigureExtenders(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            var applicationServices = app.ApplicationServices;
            var types = TypeResolveHelper.ResolveAssignableFrom<ICmsConfigureExtenders>();
            if (types != null && types.Any())
            {
                foreach (var type in types)
                {
                    ((applicationServices.GetService(type) ?? Activator.CreateInstance(type)) as ICmsConfigureExtenders)?.ConfigureExtenders(app, env, loggerFactory);
                }
            }
        }

        public void OnShutDown()
        {
        }

        protected virtual void AddRouting(IRouteBuilder routes) { }


        protected virtual void ConfigureDefaultCSP(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            // Changes the shared policy object held by CmsApplicationInfo in place, so anything
            // reading ContentSecurityPolicy later sees these defaults.
            var contentSecurityPolicy = app.ApplicationServices.GetService<QuaraNo.Cms.Common.CmsApplicationInfo>().ContentSecurityPolicy;
            // Each ??= creates a directive only when it is null, so existing settings on it are
            // kept except for the properties set below.
            contentSecurityPolicy.ConnectSrc ??= new ContentSecurityPolicy();
            contentSecurityPolicy.ConnectSrc.Source = ContentSecurityPolicySource.Self;
            contentSecurityPolicy.ConnectSrc.Data = true;
            contentSecurityPolicy.ScriptSrc ??= new ContentSecurityPolicy();
            contentSecurityPolicy.ScriptSrc.Source = ContentSecurityPolicySource.Self;
            contentSecurityPolicy.ScriptSrc.Data = true;
            contentSecurityPolicy.ScriptSrc.UnsafeEval = true;
            contentSecurityPolicy.ScriptSrc.UnsafeInline = true;
            // ConnectSrc already exists from the first block, so this keeps Data = true, sets
            // Source to Self again and adds the wildcard push service domain.
            contentSecurityPolicy.ConnectSrc ??= new ContentSecurityPolicy();
            contentSecurityPolicy.ConnectSrc.Source = ContentSecurityPolicySource.Self;
            contentSecurityPolicy.ConnectSrc.AddDomain("https://*.push.apple.com");

            // Frame ancestors are limited to the site itself.
            contentSecurityPolicy.FrameAncestors ??= new ContentSecurityPolicy();
            contentSecurityPolicy.FrameAncestors.Source = ContentSecurityPolicySource.Self;
        }
    }
}
