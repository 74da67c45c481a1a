/*
 * Entry point that builds the web host from the inherited CreateWebHostBuilder, with
 * PortalStartupBase as the base class's type argument, and runs it until shutdown.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Cms.Portal.Nodes;
using QuaraNo.Cms;

namespace QuaraNo.Cms.Portal
{
    public class Program : CmsProgramBase<PortalStartupBase>
    {
        public static void Main(string[] args)
        {
            CreateWebHostBuilder(args).Build().Run();
        }
    }
}
