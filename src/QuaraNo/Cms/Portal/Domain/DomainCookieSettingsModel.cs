using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Domain
{
    /// <summary>
    /// The cookie tab of a domain: how long (days) a cookie choice is kept.
    /// </summary>
    public class DomainCookieSettingsModel
    {
        [EntityProjector(true)]
        [DomainField(DomainFieldIndex.Id)]
        public uint? Id { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "Persistent timeout")]
        [System.ComponentModel.DataAnnotations.Range(0, int.MaxValue)]
        [DomainField(DomainFieldIndex.CookiePersistentTimeout)]
        public int? PersistentTimeout { get; set; }
    }

    /// <summary>
    /// The cookie settings as the form posts them.
    /// </summary>
    public class DomainCookieSettingsViewModel : DomainCookieSettingsModel
    {
    }
}
