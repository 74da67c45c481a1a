using System;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Session;

namespace QuaraNo.Cms.Controllers.Attributes
{
    /// <summary>
    /// The outcome of an authorization check; compares with EnumAccessAllowed (null counts as
    /// NotAuthorized).
    /// </summary>
    public class AuthorizationValidation
    {
        public static readonly AuthorizationValidation Allowed = new AuthorizationValidation(EnumAccessAllowed.Allowed);
        public static readonly AuthorizationValidation NotSignedIn = new AuthorizationValidation(EnumAccessAllowed.NotSignedIn);
        public static readonly AuthorizationValidation NotAuthorized = new AuthorizationValidation(EnumAccessAllowed.NotAuthorized);

        public AuthorizationValidation(EnumAccessAllowed access)
        {
            Access = access;
        }

        public EnumAccessAllowed Access { get; }

        /// <summary>
        /// The exception a refused request is answered with.
        /// </summary>
        public Exception CreateException()
        {
            return Access == EnumAccessAllowed.NotSignedIn ? new NotSignedInException() : new NotAuthorizedException();
        }

        public static implicit operator EnumAccessAllowed(AuthorizationValidation validation)
        {
            return validation?.Access ?? EnumAccessAllowed.NotAuthorized;
        }
    }
}
