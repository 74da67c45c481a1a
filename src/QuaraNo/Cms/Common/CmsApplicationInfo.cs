using System;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using QuaraNo.Cms.CSP;

namespace QuaraNo.Cms.Common
{
    /// <summary>
    /// What the running application is (identity, profile, version) and where it keeps its files.
    /// One instance for the process.
    /// </summary>
    public class CmsApplicationInfo
    {
        public CmsApplicationInfo(IWebHostEnvironment environment, IConfiguration configuration)
        {
            AppID = environment.ApplicationName;
            ApplicationProfile = environment.IsDevelopment()
                ? CmsApplicationProfile.Debug
                : environment.IsEnvironment("Beta") ? CmsApplicationProfile.Beta : CmsApplicationProfile.Portal;

            var assembly = Assembly.GetEntryAssembly() ?? typeof(CmsApplicationInfo).Assembly;
            Version = assembly.GetName().Version?.ToString();
            // Set by the build or the deployment, e.g. from the CI variables; null when unknown.
            Branch = configuration?["Application:Branch"];
            Commit = configuration?["Application:Commit"];
            // Changes on every start, so caches keyed by it are renewed after a restart.
            RuntimeHash = Guid.NewGuid().ToString("N").Substring(0, 12);
            AllowThreads = true;

            ApplicationRootPath = environment.ContentRootPath;
            WebRootPath = environment.WebRootPath ?? Path.Combine(environment.ContentRootPath, "wwwroot");
            PublicCachePath = Path.Combine(WebRootPath, "cache");
            MediaPath = Path.Combine(WebRootPath, "media");
            PrivateStoragePath = Path.Combine(ApplicationRootPath, "App_Data");
            TemporaryUploadFilePath = Path.Combine(PrivateStoragePath, "upload");
            AvatarPrivatePath = Path.Combine(PrivateStoragePath, "avatar");
        }

        public string AppID { get; set; }
        public CmsApplicationProfile ApplicationProfile { get; set; }
        public string Branch { get; set; }
        public string Commit { get; set; }
        public string Version { get; set; }
        public string RuntimeHash { get; set; }
        public bool AllowThreads { get; set; }

        public string ApplicationRootPath { get; set; }
        public string WebRootPath { get; set; }
        public string PublicCachePath { get; set; }
        public string MediaPath { get; set; }
        public string PrivateStoragePath { get; set; }
        public string TemporaryUploadFilePath { get; set; }
        public string AvatarPrivatePath { get; set; }

        /// <summary>
        /// The policy of the whole application; a request adds to it through
        /// RequestContext.ContentSecurityPolicy().
        /// </summary>
        public ContentSecurityPolicyContainer ContentSecurityPolicy { get; } = new ContentSecurityPolicyContainer();
    }
}
