/*
 * Gives the English text for a client validation message key, with a generic fallback for keys
 * without their own text.
 */
namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// The texts of eClientValidationMessages.
    /// </summary>
    public class ClientValidationMessages
    {
        /// <summary>
        /// Only XMLHttpRequestError has its own text; every other value gets the generic one. Being
        /// virtual, the method can be overridden to supply other texts.
        /// </summary>
        public virtual string Get(eClientValidationMessages message)
        {
            return message switch
            {
                eClientValidationMessages.XMLHttpRequestError => "The server could not be reached. Please try again.",
                _ => "Something went wrong. Please try again.",
            };
        }
    }
}
