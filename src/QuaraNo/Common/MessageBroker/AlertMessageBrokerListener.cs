/*
 * Receives alert messages from a broker channel and writes each one as a single error log entry
 * made of the message text and, when present, its stack trace. Push is the sending side: it
 * publishes an alert on the broker of the listener resolved from the request context. The listener
 * base then delivers the alert to OnAlert, which formats it through LogError.
 */
using System;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms;

namespace QuaraNo.Common.MessageBroker
{
    /// <summary>
    /// Listens on a message broker channel for Alert Messages
    /// </summary>
    public class AlertCmsMessageListener : CmsMessageBrokerListenerBase<AlertMessage>
    {
        public AlertCmsMessageListener(IHostApplicationLifetime applicationLifetime, IMessageBroker broker) : base(applicationLifetime, broker)
        {
            // The base constructor has already started the listening loop, but the loop reads
            // onMessage for each message, so this assignment still takes effect.
            onMessage = OnAlert;
        }
        public virtual void OnAlert(AlertMessage alert)
        {            
            LogError(alert);
        }
        public virtual void LogError(string error)
        {
            Logger?.LogError(error);
        }
        /// <summary>
        /// Every alert is formatted here and passed to the string overload, so overriding that
        /// overload changes the output for all alerts.
        /// </summary>
        public virtual void LogError(AlertMessage alert)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine(alert.Message);
            // The stack trace line is added only when it is non-empty; for example, Message "x"
            // with a null StackTrace logs "x" followed by a newline.
            if (!string.IsNullOrEmpty(alert.StackTrace))
                sb.AppendLine(alert.StackTrace);
            LogError(sb.ToString());
        }
        public virtual void Test()
        {
            
        }

        public static void Push(CmsRequestContext requestContext, AlertMessage message)
        {
            // The request context must be able to resolve the listener; every listener subscribed
            // to AlertMessage on that broker receives the message.
            var alertListener = requestContext.GetService<AlertCmsMessageListener>();
            alertListener.MessageBroker.Publish(message);            
        }
    }

    public class AlertMessage
    {
        public AlertMessageSeverity? Severity { get; set; }
        public DateTime? Moment { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }

        public uint? FkActivity { get; set; }
        public uint? FkSession { get; set; }
        public uint? FkAccount { get; set; }
    }
}
