using System.Linq;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Logging;
using QuaraNo.Cms.Smtp;
using QuaraNo.Common.Mail;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms
{
    public static class CmsRequestContextInfraExtensions
    {
        /// <summary>
        /// The application log, recording this context's session and account.
        /// </summary>
        public static ApplicationLogging Logging(this CmsRequestContext requestContext)
        {
            var logging = requestContext.GetService<ApplicationLogging>()
                ?? throw new System.InvalidOperationException("ApplicationLogging is not registered");
            return logging.For(requestContext);
        }

        /// <summary>
        /// The SMTP settings for the request's domain: its default profile, else its first profile,
        /// else the program's own settings ("Smtp" section); null when none has a host.
        /// </summary>
        public static SmtpSettings Smtp(this CmsRequestContext requestContext)
        {
            if (requestContext.Domain != null)
            {
                using (var entityHelper = EntityHelper.Create())
                {
                    var profiles = DomainSmtpExtensions.GetSmtpProfiles(entityHelper, requestContext.Domain.Id);
                    var profile = profiles.FirstOrDefault(p => p.Default == true) ?? profiles.FirstOrDefault();
                    if (profile != null)
                        return ToSettings(requestContext, profile);
                }
            }

            var settings = requestContext.GetService<ISmtpSettings>() as SmtpSettings;
            return string.IsNullOrWhiteSpace(settings?.Hostname) ? null : settings;
        }

        /// <summary>
        /// The SMTP settings of one profile of the request's domain; null when it has no such
        /// profile.
        /// </summary>
        public static SmtpSettings Smtp(this CmsRequestContext requestContext, uint fkSmtpProfile)
        {
            using (var entityHelper = EntityHelper.Create())
            {
                var condition = DomainSmtpFields.Id == fkSmtpProfile;
                if (requestContext.Domain != null)
                    condition = condition & (DomainSmtpFields.FkDomain == requestContext.Domain.Id);

                var profile = entityHelper.FetchProjection(EntityProjectorMapping<SmtpProfile>.CreateFromModel(), condition).FirstOrDefault();
                return profile == null ? null : ToSettings(requestContext, profile);
            }
        }

        private static SmtpSettings ToSettings(CmsRequestContext requestContext, SmtpProfile profile)
        {
            var password = string.IsNullOrEmpty(profile.Password) ? null : requestContext.EncryptedKey().DecryptObject<string>(profile.Password);
            return SmtpSettings.FromProfile(profile, password);
        }
    }
}
