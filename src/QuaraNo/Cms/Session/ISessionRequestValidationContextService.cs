namespace QuaraNo.Cms.Session
{
    /// <summary>
    /// Checks the current request against its session.
    /// </summary>
    public interface ISessionRequestValidationContextService
    {
        /// <summary>
        /// Null without a session; true for a live session whose request may go ahead (an
        /// anonymous session, or one whose "rv" token was sent); false otherwise.
        /// </summary>
        bool? Validate();
    }
}
