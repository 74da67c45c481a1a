/*
 * Describes the organisation behind a site: contact and company details, social links, tracking
 * and verification ids, icons and extra head markup. It is stored as JSON in a domain's
 * SiteOwnerJson. FromJson turns that JSON back into a model and returns null instead of throwing
 * for blank or malformed input. SiteImage maps the default icon path onto a file under the web
 * root. Display names label the editor fields, and Email carries an EmailAddress check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using QuaraNo.Common.Geocode;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The organisation behind a domain's site: address, social profiles, verification codes and
    /// the site's icons. Stored as JSON on the domain (SiteOwnerJson).
    /// </summary>
    public class SiteOwnerModel
    {
        [Display(Name = "Company name")]
        public string CompanyName { get; set; }

        [Display(Name = "Alternate name")]
        public string AlternateName { get; set; }

        public string Description { get; set; }

        public string Address { get; set; }

        [Display(Name = "Zip code")]
        public string ZipCode { get; set; }

        public string City { get; set; }

        [Display(Name = "Phone number")]
        public string PhoneNumber { get; set; }

        [Display(Name = "Fax number")]
        public string FaxNumber { get; set; }

        [EmailAddress]
        public string Email { get; set; }

        public string Website { get; set; }

        public string Iban { get; set; }

        [Display(Name = "VAT number")]
        public string VatNr { get; set; }

        [Display(Name = "Chamber of commerce")]
        public string ChamberOfCommerce { get; set; }

        public CoordinateFormModel Office { get; set; }

        public string Twitter { get; set; }

        public string Facebook { get; set; }

        public string Instagram { get; set; }

        public string LinkedIn { get; set; }

        public string GooglePlus { get; set; }

        public string YouTube { get; set; }

        public string Pinterest { get; set; }

        public string FacebookAppId { get; set; }

        public string FacebookPixelId { get; set; }

        /// <summary>
        /// These list fields each hold several ids; when the JSON leaves them out they stay null,
        /// not empty.
        /// </summary>
        public List<string> GoogleSiteVerification { get; set; }

        [Display(Name = "Google analytics ids")]
        public List<string> GoogleAnalyticsIDs { get; set; }

        [Display(Name = "Render analytics anonymous")]
        public bool? GAAllowRenderAnonymous { get; set; }

        public List<string> GoogleTagManager { get; set; }

        public List<string> BingSiteAuth { get; set; }

        public string GoogleMapsApi { get; set; }

        [Display(Name = "Pinterest domain verification")]
        public string PDomainVerification { get; set; }

        public string AlexaVerifyId { get; set; }

        public string NortonSafewebSiteVerification { get; set; }

        public string ManifestJson { get; set; }

        public string FaviconPath { get; set; }

        public string DefaultSiteIconPath { get; set; }

        public string SearchAction { get; set; }

        public string OpenSearch { get; set; }

        [Display(Name = "Meta tags")]
        public string MetaTags { get; set; }

        /// <summary>
        /// The site's default icon as a file under the web root, null when none is set.
        /// </summary>
        public virtual FileInfo SiteImage(string webRootPath)
        {
            if (string.IsNullOrEmpty(DefaultSiteIconPath) || string.IsNullOrEmpty(webRootPath)) return null;

            // Leading "~" and then slashes or backslashes are removed, so Path.Combine does not
            // treat the icon path as rooted; e.g. "~/img/logo.png" under "/var/www" becomes
            // "/var/www/img/logo.png". The file need not exist.
            var relative = DefaultSiteIconPath.TrimStart('~').TrimStart('/', '\\');
            return new FileInfo(Path.Combine(webRootPath, relative));
        }

        /// <summary>
        /// The model stored as JSON, or null for no or unreadable JSON.
        /// </summary>
        public static SiteOwnerModel FromJson(string json)
        {
            // Blank or whitespace JSON means no site owner has been saved.
            if (string.IsNullOrWhiteSpace(json)) return null;

            try
            {
                // Only Newtonsoft's JsonException is caught; other exceptions still reach the
                // caller.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<SiteOwnerModel>(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
    }
}
