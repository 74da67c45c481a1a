/*
 * Two password-form exceptions that only set a localization key for their message. The status code
 * is left to CmsExceptionBase's parameterless constructor.
 */
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Portal.Common.Exceptions
{
  public class ChangePasswordModelstateInvalidException : CmsExceptionBase
  {
    #region Constructors

    public ChangePasswordModelstateInvalidException()
    {
      LocalizationKey = "error_invalid_request";
    }
    #endregion Constructors
  }

  public class PasswordsDontMatchException : CmsExceptionBase
  {
    #region Constructors

    public PasswordsDontMatchException()
    {
      LocalizationKey = "ErrorPasswordValidationDontMatch";
    }
    #endregion Constructors
  }
}
