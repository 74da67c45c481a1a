/*
 * Describes this running process: a new Id, the machine name and the local startup time, all fixed
 * at construction, plus a state that moves from Starting to Running to Stopping as the host raises
 * its lifetime events.
 */
using System;
using Microsoft.Extensions.Hosting;

namespace QuaraNo.Cms.Instance
{
    public class CmsInstance : ICmsInstance
    {
        public CmsInstance(IHostApplicationLifetime lifetime)
        {
            // Without a lifetime nothing is registered, so Current stays Starting.
            lifetime?.ApplicationStarted.Register(() => Current = CmsInstanceState.Running);
            lifetime?.ApplicationStopping.Register(() => Current = CmsInstanceState.Stopping);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Hostname { get; } = System.Environment.MachineName;
        public DateTime Startup { get; } = DateTime.Now;
        public CmsInstanceState Current { get; private set; } = CmsInstanceState.Starting;
    }
}
