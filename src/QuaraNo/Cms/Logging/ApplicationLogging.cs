using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Logging
{
    /// <summary>
    /// Writes the application log table: one row per entry with its category, level, session,
    /// account and IPv4 address. Every entry also goes to the ASP.NET Core logger.
    /// </summary>
    public class ApplicationLogging
    {
        protected readonly IHttpContextAccessor HttpContextAccessor;
        protected readonly ILogger Logger;

        /// <summary>
        /// Set on the copy handed out by RequestContext.Logging(); null on the singleton, which then
        /// takes the request of the current HTTP call, if any.
        /// </summary>
        protected readonly CmsRequestContext BoundRequestContext;

        /// <summary>
        /// Category name to id, shared by every copy.
        /// </summary>
        protected readonly ConcurrentDictionary<string, uint> Categories;

        public ApplicationLogging(IHttpContextAccessor httpContextAccessor, ILogger<ApplicationLogging> logger)
        {
            HttpContextAccessor = httpContextAccessor;
            Logger = logger;
            Categories = new ConcurrentDictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        }

        protected ApplicationLogging(ApplicationLogging source, CmsRequestContext requestContext)
        {
            HttpContextAccessor = source.HttpContextAccessor;
            Logger = source.Logger;
            Categories = source.Categories;
            BoundRequestContext = requestContext;
        }

        /// <summary>
        /// A copy that records the session and account of the given context.
        /// </summary>
        public virtual ApplicationLogging For(CmsRequestContext requestContext)
        {
            return new ApplicationLogging(this, requestContext);
        }

        public virtual void Log(string category, string message)
        {
            Log(category, message, ApplicationLoggingLevel.Notice);
        }

        public virtual void Log(string category, Exception exception)
        {
            Log(category, exception?.ToString(), ApplicationLoggingLevel.Error);
        }

        public virtual void Log(string category, string message, ApplicationLoggingLevel level)
        {
            try
            {
                using (var entityHelper = EntityHelper.Create())
                {
                    Write(entityHelper, category, message, level);
                }
            }
            catch (Exception ex)
            {
                // The log must never break the caller; the failure goes to the host logger.
                Logger?.LogError(ex, "Writing the application log failed");
            }
        }

        /// <summary>
        /// Written through the caller's helper, so the row commits or rolls back with its
        /// transaction.
        /// </summary>
        public virtual void Log(EntityHelper entityHelper, string category, string message)
        {
            Log(entityHelper, category, message, ApplicationLoggingLevel.Notice);
        }

        public virtual void Log(EntityHelper entityHelper, string category, string message, ApplicationLoggingLevel level)
        {
            Write(entityHelper, category, message, level);
        }

        protected virtual void Write(EntityHelper entityHelper, string category, string message, ApplicationLoggingLevel level)
        {
            category = string.IsNullOrWhiteSpace(category) ? "General" : category.Trim();

            Logger?.Log(level switch
            {
                ApplicationLoggingLevel.Error => LogLevel.Error,
                ApplicationLoggingLevel.Warning => LogLevel.Warning,
                _ => LogLevel.Information
            }, "[{Category}] {Message}", category, message);

            var requestContext = CurrentRequestContext();

            var entity = new LogEntity()
            {
                DateCreated = DateTime.Now,
                FkLogCategory = CategoryId(category),
                Level = level,
                Log = Fit(message, LogFields.Log.Length),
                FkSession = SessionId(requestContext),
                FkAccount = requestContext?.Account?.Id,
                IpV4Int = IpV4Int(requestContext)
            };
            entity.Save(entityHelper);
        }

        /// <summary>
        /// Cuts the text so its UTF-8 form fits a column of that many bytes.
        /// </summary>
        protected static string Fit(string text, int bytes)
        {
            if (text == null || bytes <= 0 || Encoding.UTF8.GetByteCount(text) <= bytes)
                return text;

            int length = Math.Min(text.Length, bytes);
            while (length > 0 && Encoding.UTF8.GetByteCount(text.AsSpan(0, length)) > bytes)
                length -= Math.Max(1, length / 20);
            return text.Substring(0, length);
        }

        /// <summary>
        /// Looks the category up by name and adds it when it is new. Runs on its own helper, so a
        /// rolled back caller transaction does not leave a cached id without a row.
        /// </summary>
        protected virtual uint CategoryId(string category)
        {
            if (Categories.TryGetValue(category, out var id))
                return id;

            using (var entityHelper = EntityHelper.Create())
            {
                var entity = entityHelper.FetchEntity<LogCategoryEntity>(LogCategoryFields.Name == category);
                if (entity == null || !entity.IsExisting)
                {
                    entity = new LogCategoryEntity() { Name = category, DateCreated = DateTime.Now };
                    entity.Save(entityHelper);
                }
                Categories[category] = entity.Id;
                return entity.Id;
            }
        }

        protected virtual CmsRequestContext CurrentRequestContext()
        {
            if (BoundRequestContext != null)
                return BoundRequestContext;

            try
            {
                return HttpContextAccessor?.HttpContext?.RequestServices?.GetService<CmsRequestContext>();
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        protected virtual uint? SessionId(CmsRequestContext requestContext)
        {
            var session = requestContext?.Session;
            return session != null && session.HasSession() ? session.SessionId : null;
        }

        protected virtual int? IpV4Int(CmsRequestContext requestContext)
        {
            var address = ((requestContext as CmsOnlineRequestContext)?.HttpContext ?? HttpContextAccessor?.HttpContext)?.Connection?.RemoteIpAddress;
            if (address == null)
                return null;
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();
            if (address.AddressFamily != AddressFamily.InterNetwork)
                return null;

            return QuaraNo.Common.IPAddressExtension.GetIntFromIPv4(address);
        }
    }
}
