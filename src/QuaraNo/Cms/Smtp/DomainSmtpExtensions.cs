/*
 * Loads a domain's SMTP profiles in Id order and sets each profile's Default from the domain's
 * FkDefaultSmtp. The extension overload opens and disposes its own EntityHelper, and a null domain
 * gives an empty list. The other overload runs on the caller's helper, so it can be used inside
 * that caller's transaction.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Common.Mail;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Smtp
{
    public static class DomainSmtpExtensions
    {
        /// <summary>
        /// The domain's SMTP profiles, the default one marked; passwords as stored (encrypted).
        /// </summary>
        public static List<SmtpProfile> GetSmtpProfiles(this IDomainEntity domain)
        {
            if (domain == null)
                return new List<SmtpProfile>();

            using (var entityHelper = EntityHelper.Create())
            {
                return GetSmtpProfiles(entityHelper, domain.Id);
            }
        }

        public static List<SmtpProfile> GetSmtpProfiles(EntityHelper entityHelper, uint fkDomain)
        {
            var profiles = entityHelper.FetchProjection(EntityProjectorMapping<SmtpProfile>.CreateFromModel(), DomainSmtpFields.FkDomain == fkDomain)
                .OrderBy(p => p.Id)
                .ToList();

            // Every profile gets Default set to true or false; a missing domain or an unset
            // default leaves them all false.
            var fkDefault = entityHelper.FetchEntity<DomainEntity>(DomainFields.Id == fkDomain)?.FkDefaultSmtp;
            foreach (var profile in profiles)
                profile.Default = fkDefault.HasValue && profile.Id == fkDefault;

            return profiles;
        }
    }
}
