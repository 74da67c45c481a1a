using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Base of the program: builds the web host with TStartup as its start-up class.
    /// </summary>
    public abstract class CmsProgramBase<TStartup>
        where TStartup : class
    {
        public static IWebHostBuilder CreateWebHostBuilder(string[] args)
        {
            return WebHost.CreateDefaultBuilder(args)
                .UseStartup<TStartup>();
        }
    }
}
