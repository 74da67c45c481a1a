/*
 * Runs one background task per listener that subscribes to the broker for a single message type,
 * blocks on Next and passes each non-null message to onMessage. The base constructor starts that
 * task and waits up to one second for the subscription to exist before it returns. Stop is
 * registered for application shutdown. It sets a flag, cancels the token and wakes the blocking
 * wait, so the loop ends and the subscriber is disposed. The derived listener sends every message
 * to the virtual ForceUpdate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace QuaraNo.Common.MessageBroker
{

    public abstract class CmsMessageBrokerListener<T> : CmsMessageBrokerListenerBase<T> where T : class, new()
    {
        public CmsMessageBrokerListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker) : base(applicationLifetime, broker)
        {
            onMessage = (T message) =>
            {
                ForceUpdate(message);
            };
        }
        public virtual void ForceUpdate(T messageItem)
        {            
        }
    }

    public abstract class CmsMessageBrokerListenerBase<T> where T : class, new()
    {
        public readonly IMessageBroker MessageBroker;
        public readonly IHostApplicationLifetime ApplicationLifetime;

        protected Microsoft.Extensions.Logging.ILogger Logger;
        protected Task messageBusTask;
        protected virtual Action<T> onMessage { get; set; }
        public CmsMessageBrokerListenerBase(IHostApplicationLifetime applicationLifetime, IMessageBroker broker)
        {
            this.ApplicationLifetime = applicationLifetime;
            this.MessageBroker = broker;
            // Subscribing from the constructor means the task can run before derived constructors
            // have finished.
            Subscribe(broker);
        }
        protected virtual bool StopExecution { get; set; }
        protected virtual CancellationTokenSource Cancel { get; set; }
        protected virtual BrokerChannelSubscriber<T> Subscription { get; set; }
        public virtual void Stop()
        {
            StopExecution = true;

            Cancel?.Cancel();
            // Cancelling the token alone would not wake a blocked Next call; CancelWait releases
            // it so the loop checks its conditions again.
            Subscription?.CancelWait();
        }
        protected virtual void Subscribe(IMessageBroker broker)
        {
            ApplicationLifetime?.ApplicationStopping.Register(Stop);
            Cancel = new CancellationTokenSource();
            var subscribed = false;
            var maxWait = 1000;
            // The event lets the constructor wait until the task has created its subscription.
            var waitForActivation = new ManualResetEvent(false);
            messageBusTask = new Task(() =>
            {
                // Subscription is assigned inside the task, so a Stop call made before this point
                // finds it null.
                var subscriber = Subscription = broker.Subscribe<T>();
                try
                {
                    subscribed = true;
                    waitForActivation.Set();

                    T message = null;
                    while (!this.StopExecution && !this.Cancel.IsCancellationRequested)
                    {
                        message = Subscription.Next(); // will block                        
                        // The stop conditions are checked again after the blocking call, so a
                        // message returned during shutdown is dropped.
                        if (message != null && !this.StopExecution && !this.Cancel.IsCancellationRequested)
                        {
                            try
                            {                                
                                onMessage?.Invoke(message);
                            }
                            catch (Exception ex)
                            {
                                // A failing handler is logged and the loop continues with the next
                                // message.
                                Logger?.LogError(ex, ex.Message);
                            }
                        }
                    }
                }
                finally
                {
                    subscriber?.Dispose();
                }

            }, Cancel.Token);
            messageBusTask.Start();
            // WaitOne returns after 1000 ms even if the event was never set; this only produces a
            // warning, and the task keeps running.
            waitForActivation.WaitOne(maxWait);
            if (!subscribed)
                Logger?.LogWarning($"Listener task didn't subscribe within the timeout of {maxWait}ms");
        }
    }
}
