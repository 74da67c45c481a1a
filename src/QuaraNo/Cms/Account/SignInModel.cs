using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Account
{
    /// <summary>
    /// What the sign-in forms post: the login (e-mail or user name) and password, the TOTP code
    /// of the second step, a new password (PW1, PW2) when one must be set, the local Url to go to,
    /// the "sre" key of an expired session and the Key of a password-reset link. ValidateSignIn
    /// fills Validation.
    /// </summary>
    public class SignInModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Totp { get; set; }
        public string PW1 { get; set; }
        public string PW2 { get; set; }
        public string Url { get; set; }
        public string sre { get; set; }
        public LoginKey Key { get; set; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public SignInValidation Validation { get; set; }

        /// <summary>
        /// Ties a password-reset form to its session, account and reset activity.
        /// </summary>
        public class LoginKey
        {
            public uint? FkSession { get; set; }
            public uint? FkAccount { get; set; }
            public uint? FkActivity { get; set; }
        }

        /// <summary>
        /// The outcome of a sign-in check: the State and Error (or Ex) of a failure with the
        /// FormId of the form that comes next, or the Account and an optional Redirect.
        /// </summary>
        public class SignInValidation
        {
            public SignInState? State { get; set; }
            public Exception Ex { get; set; }
            public string Error { get; set; }
            public string FormId { get; set; }
            public iAccountModel Account { get; set; }
            public string Redirect { get; set; }
        }
    }

    public enum SignInState
    {
        AllReadyAuthenticated,
        ErrorPasswordValidationRequirementsNotMet,
        ErrorPasswordValidationNotMatch,
        WrongTotp,
        RequiresTotp,
        RequiresPasswordChange,
        NoAccountRelatedWithSession,
        AccountIsOutOfAccessPeriod,
        InvalidLoginOrPassword,
    }

    public class RequestPasswordModel
    {
        [Required, EmailAddress]
        public string Email { get; set; }
    }

    /// <summary>
    /// Model of the password-reset mail.
    /// </summary>
    public class RequestPasswordChangeModel
    {
        public string Organisation { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Url { get; set; }
        public DateTime Expires { get; set; }
    }

    /// <summary>
    /// Why a password-reset request failed (logged only; the visitor sees one message).
    /// </summary>
    public enum RequestPasswordChangeFailure
    {
        None,
        Blacklisted,
        Captcha,
        Processed_invalid_account,
        Account_inactive,
        Server_failure,
        Smtp_not_processed,
    }
}
