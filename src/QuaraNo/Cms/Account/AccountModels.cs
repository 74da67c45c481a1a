using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QuaraNo.Cms.Entities;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// An account with its domains, as the overview lists it and the editor saves it.
    /// </summary>
    public class SimpleAccountModel : iAccountModel
    {
        [EntityProjector(true)]
        [AccountField(AccountFieldIndex.Id)]
        public uint? Id { get; set; }

        [Required]
        [AccountField(AccountFieldIndex.Name)]
        public string Name { get; set; }

        [Required, EmailAddress]
        [AccountField(AccountFieldIndex.Email)]
        public string Email { get; set; }

        [AccountField(AccountFieldIndex.IsActive)]
        public bool? IsActive { get; set; }

        [AccountField(AccountFieldIndex.Origin)]
        public eAccountOrigin? Origin { get; set; }

        /// <summary>
        /// The account must choose a new password at its next sign-in.
        /// </summary>
        [AccountField(AccountFieldIndex.PasswordChangeRequired)]
        public bool? PasswordChangeRequired { get; set; }

        [AccountField(AccountFieldIndex.DateAccess)]
        public DateTime? DateAccess { get; set; }

        [EntityProjector]
        public List<CmsAccountDomain> Domains { get; set; }
    }

    /// <summary>
    /// The account details the account pages show.
    /// </summary>
    public class CmsAccountModel : SimpleAccountModel
    {
        public DateTime? DateSignIn { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool Has2Fa { get; set; }
    }

    /// <summary>
    /// A domain of an account with the authorizations the account holds there.
    /// </summary>
    public class CmsAccountDomain
    {
        [EntityProjector(true)]
        [DomainField(DomainFieldIndex.Id)]
        public uint? FkDomain { get; set; }

        [DomainField(DomainFieldIndex.Name)]
        public string Name { get; set; }

        public List<CmsAccountDomainAuthentication> Authorizations { get; set; }
    }

    /// <summary>
    /// An authorization held by the account (Id of the authorization).
    /// </summary>
    public class CmsAccountDomainAuthentication
    {
        public uint? Id { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// The signed-in account's own password change.
    /// </summary>
    public class SimplePasswordChangeModel
    {
        [Required]
        public string PW1 { get; set; }

        [Required, Compare(nameof(PW1))]
        public string PW2 { get; set; }
    }

    /// <summary>
    /// A password set by an account manager for another account.
    /// </summary>
    public class AccountPasswordModel
    {
        [Required]
        public uint? FkAccount { get; set; }

        [Required, ValidatePasswordLength]
        public string Password { get; set; }

        [Required]
        public string PasswordVerification { get; set; }
    }

    /// <summary>
    /// Two-factor set-up: the key (secret and owner) to confirm, the account, the otpauth URI for
    /// the QR code, the seconds left of the current code and, when posted back, the code to verify.
    /// </summary>
    public class CmsAccount2FaSetupModel
    {
        public Login2FaKey Key { get; set; }
        public string Account { get; set; }
        public string OtpUri { get; set; }
        public int TTL { get; set; }
        public string Validate { get; set; }
    }

    public class Login2FaKey
    {
        public string SecretKey { get; set; }
        public uint? FkAccount { get; set; }
    }
}
