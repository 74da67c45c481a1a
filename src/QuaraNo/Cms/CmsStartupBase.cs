using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Culture;
using QuaraNo.Cms.ErrorHandling;
using QuaraNo.Cms.Instance;
using QuaraNo.Cms.Requests;
using QuaraNo.Cms.Routing;
using QuaraNo.Cms.Domain;
using QuaraNo.Cms.EndPoints;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Session;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Encryption;
using QuaraNo.Common.ImageMagick;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Common.Threading;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Base of the start-up class: registers the CMS services and builds the request pipeline.
    /// A derived start-up overrides the virtual steps; Configure runs logging, error handling
    /// and maintenance, the derived class adds the rest in its own order.
    /// </summary>
    public abstract class CmsStartupBase
    {
        public CmsStartupBase(IWebHostEnvironment env, IConfiguration configuration)
        {
            Environment = env;
            Configuration = configuration;
        }

        public IWebHostEnvironment Environment { get; }

        public IConfiguration Configuration { get; }

        #region Services

        public virtual void ConfigureServices(IServiceCollection services)
        {
            ConfigureCmsCustom(services);
            ConfigureServicesCms(services);
            ConfigureServicesEntityHelper(services);
        }

        /// <summary>
        /// Registrations of the application that come before the CMS's own; the CMS registers
        /// its defaults with TryAdd, so these win.
        /// </summary>
        public virtual void ConfigureCmsCustom(IServiceCollection services)
        {
        }

        /// <summary>
        /// The services of the CMS, MVC with the views, localization, CORS and routing.
        /// </summary>
        public virtual void ConfigureServicesCms(IServiceCollection services)
        {
            var settings = new CmsSettingsHelper(Configuration);
            var applicationInfo = new CmsApplicationInfo(Environment, Configuration);

            services.TryAddSingleton<IServiceCollection>(services);
            services.AddHttpContextAccessor();
            services.TryAddSingleton(applicationInfo);
            services.TryAddSingleton(settings);
            services.TryAddSingleton<CmsEvents>();
            services.TryAddSingleton<ICmsInstance, CmsInstance>();
            services.TryAddSingleton<ICmsExceptionHandler, CmsExceptionHandler>();
            services.TryAddSingleton<CultureHelper>();
            services.TryAddSingleton<IDomainRequestService, DomainRequestService>();
            services.TryAddSingleton<CmsCachedIRouter>();
            services.TryAddTransient<IViewRenderService, ViewRenderService>();
            services.TryAddSingleton<CmsDefaultViews>();
            services.TryAddSingleton<ICmsViewHelperDefaults>(s => s.GetRequiredService<CmsDefaultViews>());
            services.TryAddSingleton<CmsViewHelperService>();
            services.TryAddScoped<CmsViewHelper>(s => s.GetRequiredService<CmsViewHelperService>().CreateNewHelper(s));

            // The context of the request scope: a RequestHelper for the HTTP request, a plain
            // context for scopes made for background work.
            services.TryAddScoped<CmsRequestContext>(s =>
            {
                var httpContext = s.GetService<IHttpContextAccessor>()?.HttpContext;
                if (httpContext != null && ReferenceEquals(httpContext.RequestServices, s))
                {
                    return new RequestHelper(s, httpContext);
                }

                return new CmsRequestContext(s);
            });
            services.TryAddScoped<IUrlHelper>(s => s.GetRequiredService<CmsRequestContext>().UrlHelper());

            // The shared helpers, the session and the infrastructure of the CMS.
            services.TryAddSingleton<ICacheControlService, CacheControlService>();
            services.TryAddSingleton(typeof(ILock<,>), typeof(KeyLock<,>));
            services.AddEncryptedKey(Path.Combine(applicationInfo.PrivateStoragePath, "keys"));
            services.TryAddSingleton<MimetypeDetectionHelper>();
            services.TryAddSingleton<MimetypeHelper>();
            services.TryAddSingleton<MimetypeSettingsHelper>();
            // ImageMagick converts the images when the settings point at one that answers,
            // ImageSharp otherwise.
            services.TryAddSingleton<ImageConversionHelper>(s =>
            {
                var imageMagick = new ImageMagickHelper(s.GetRequiredService<CmsSettingsHelper>(), s.GetService<ILogger<ImageMagickHelper>>());
                return imageMagick.Available ? imageMagick : new ImageConversionHelper();
            });
            services.TryAddSingleton(typeof(EntityCollectionCache<>));
            services.AddCmsSession();
            services.AddCmsInfra();

            // Site structure, media and end points.
            services.TryAddSingleton<SiteStructureHelper>();
            services.TryAddSingleton<MediaHelper>();
            services.TryAddSingleton<CmsDomainIconService>();
            services.TryAddSingleton<ICmsEndpointHelper, CmsEndpointHelper>();
            services.TryAddSingleton<HtmlExtensions.CmsIconContainer>();

            services.AddLocalization();
            services.AddCors();
            services.AddRouting(options =>
            {
                options.ConstraintMap[CmsSiteNodeRouteConstraint.ConstraintName] = typeof(CmsSiteNodeRouteConstraint);
            });

            services
                .AddControllersWithViews(options =>
                {
                    options.Filters.Add<CmsExceptionFilter>();
                })
                .AddJsonOptions(options =>
                {
                    // The client reads the names as declared (Succes, Data, FormID ...).
                    options.JsonSerializerOptions.PropertyNamingPolicy = null;
                    options.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
                });
            services.Configure<RazorViewEngineOptions>(options =>
            {
                options.ViewLocationFormats.Add("/Portal/Views/{1}/{0}" + RazorViewEngine.ViewExtension);
                options.ViewLocationFormats.Add("/Portal/Views/Shared/{0}" + RazorViewEngine.ViewExtension);
            });

            // The largest request body (uploads).
            var maxRequestSize = settings.MaxRequestSize ?? 1073741824L;
            services.Configure<KestrelServerOptions>(options => options.Limits.MaxRequestBodySize = maxRequestSize);
            services.Configure<FormOptions>(options => options.MultipartBodyLengthLimit = maxRequestSize);
        }

        /// <summary>
        /// The database provider of the entity helper.
        /// </summary>
        public virtual void ConfigureServicesEntityHelper(IServiceCollection services)
        {
        }

        #endregion

        #region Pipeline

        public virtual void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            var logger = loggerFactory?.CreateLogger<CmsStartupBase>();
            MeasureDuration(logger, nameof(ConfigureLogging), () => ConfigureLogging(app, env, loggerFactory));
            MeasureDuration(logger, nameof(ConfigureErrorHandling), () => ConfigureErrorHandling(app));
            MeasureDuration(logger, nameof(ConfigureMaintenance), () => ConfigureMaintenance(app.ApplicationServices));
            MeasureDuration(logger, nameof(ConfigureSchema), () => ConfigureSchema(app.ApplicationServices, logger));
            MeasureDuration(logger, nameof(ICmsInstantiateOnStartup), () => InstantiateOnStartup(app.ApplicationServices));
        }

        /// <summary>
        /// Creates the missing tables and indexes. When the database cannot be reached the
        /// start goes on (requests are then answered 503) and the error is logged.
        /// </summary>
        public virtual void ConfigureSchema(IServiceProvider serviceProvider, ILogger logger)
        {
            var provider = serviceProvider.GetService<IEntityProviderHandler>();
            if (provider == null)
            {
                return;
            }

            try
            {
                EntityProviderHandler.CreateSchema(provider);
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Creating the database schema failed");
            }
        }

        public virtual void ConfigureLogging(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
        }

        /// <summary>
        /// The derived start-up adds the error page; the MVC exceptions go through the
        /// ICmsExceptionHandler chain (global filter).
        /// </summary>
        public virtual void ConfigureErrorHandling(IApplicationBuilder app)
        {
        }

        /// <summary>
        /// Subscribe maintenance work to CmsEvents.OnMaintenanceRun here.
        /// </summary>
        public virtual void ConfigureMaintenance(IServiceProvider serviceProvider)
        {
        }

        public virtual void ConfigureMiddlewareMutationHandler(IApplicationBuilder app, MutationHandlerContainer container)
        {
        }

        public virtual void ConfigureStaticFiles(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            app.UseStaticFiles();
        }

        /// <summary>
        /// The request culture: the one the request helper chose (session, domain), else the
        /// browser's, else the default.
        /// </summary>
        public virtual void ConfigureMiddlewareLocalization(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            var cultureHelper = app.ApplicationServices.GetRequiredService<CultureHelper>();
            var options = new RequestLocalizationOptions()
            {
                DefaultRequestCulture = new RequestCulture(cultureHelper.DefaultCulture),
                SupportedCultures = cultureHelper.SupportedCultures,
                SupportedUICultures = cultureHelper.SupportedCultures,
                FallBackToParentCultures = true,
                FallBackToParentUICultures = true
            };
            options.RequestCultureProviders.Insert(0, new CmsRequestCultureProvider());
            app.UseRequestLocalization(options);
        }

        public virtual void ConfigureRouting(IApplicationBuilder app)
        {
            app.UseRouting();
        }

        public virtual void ConfigureCors(IApplicationBuilder app)
        {
            app.UseCors();
        }

        /// <summary>
        /// Middleware that needs the matched endpoint but must run before it.
        /// </summary>
        public virtual void ConfigureBeforeEndpoints(IApplicationBuilder app)
        {
        }

        /// <summary>
        /// Attribute routes, the conventional "default_route"; the site nodes have their own
        /// catch-all route on the home controller.
        /// </summary>
        public virtual void ConfigureEndpoints(IApplicationBuilder app, IEndpointRouteBuilder endpoints)
        {
            endpoints.MapControllers();
            endpoints.MapControllerRoute("default_route", DefaultRouteTemplate);
        }

        public const string DefaultRouteTemplate = "{controller}/{action=Index}/{id?}";

        /// <summary>
        /// Fills CmsCachedIRouter with the "default_route" as a classic route.
        /// </summary>
        public virtual void ConfigureRouteCache(IApplicationBuilder app)
        {
            var services = app.ApplicationServices;
            var cachedRouter = services.GetService<CmsCachedIRouter>();
            if (cachedRouter == null)
            {
                return;
            }

            cachedRouter.Router = new Route(
                new RouteHandler(context => Task.CompletedTask),
                "default_route",
                DefaultRouteTemplate,
                null,
                null,
                null,
                services.GetRequiredService<IInlineConstraintResolver>());
        }

        #endregion

        /// <summary>
        /// Runs the action and logs how long it took.
        /// </summary>
        public virtual void MeasureDuration(ILogger logger, string name, Action action)
        {
            var stopwatch = Stopwatch.StartNew();
            action();
            stopwatch.Stop();
            logger?.LogDebug("{Name} took {Milliseconds} ms", name, stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Builds the singletons marked ICmsInstantiateOnStartup now instead of on first use.
        /// </summary>
        protected virtual void InstantiateOnStartup(IServiceProvider serviceProvider)
        {
            var services = serviceProvider.GetService<IServiceCollection>();
            if (services == null)
            {
                return;
            }

            var types = services
                .Where(s => s.Lifetime == ServiceLifetime.Singleton
                    && !s.ServiceType.IsGenericTypeDefinition
                    && typeof(ICmsInstantiateOnStartup).IsAssignableFrom(s.ImplementationType ?? s.ServiceType))
                .Select(s => s.ServiceType)
                .Distinct()
                .ToList();
            var logger = serviceProvider.GetService<ILogger<CmsStartupBase>>();
            foreach (var type in types)
            {
                try
                {
                    serviceProvider.GetService(type);
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, "Building {Type} at start failed", type.FullName);
                }
            }
        }
    }
}
