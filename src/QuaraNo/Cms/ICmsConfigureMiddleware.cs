using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace QuaraNo.Cms
{
    /// <summary>
    /// An add-on that adds its middleware after the request helper and localization.
    /// </summary>
    public interface ICmsConfigureMiddleware
    {
        void ConfigureMiddleware(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory);
    }

    /// <summary>
    /// An add-on that configures itself once the endpoints are mapped.
    /// </summary>
    public interface ICmsConfigureExtenders
    {
        void ConfigureExtenders(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory);
    }
}
