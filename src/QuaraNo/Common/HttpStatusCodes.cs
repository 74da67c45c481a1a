/*
 * Lists HTTP status codes as enum members whose numeric value is the code itself, so a member
 * casts straight to and from the int code. A code with no member here, such as 418, is not a
 * defined value, and ConvertValue turns it into null or default.
 */
namespace QuaraNo.Common
{
    /// <summary>
    /// HTTP status codes; the numeric value is the code itself, so a stored or received number
    /// converts directly. BadRequest and BadGateway are aliases of the Status-style names.
    /// </summary>
    public enum HttpStatusCodes
    {
        Status100Continue = 100,
        Status101SwitchingProtocols = 101,
        Status200OK = 200,
        Status201Created = 201,
        Status202Accepted = 202,
        Status204NoContent = 204,
        Status206PartialContent = 206,
        Status301MovedPermanently = 301,
        Status302Found = 302,
        Status303SeeOther = 303,
        Status304NotModified = 304,
        Status307TemporaryRedirect = 307,
        Status308PermanentRedirect = 308,
        Status400BadRequest = 400,
        Status401Unauthorized = 401,
        Status402PaymentRequired = 402,
        Status403Forbidden = 403,
        Status404NotFound = 404,
        Status405MethodNotAllowed = 405,
        Status406NotAcceptable = 406,
        Status408RequestTimeout = 408,
        Status409Conflict = 409,
        Status410Gone = 410,
        Status411LengthRequired = 411,
        Status412PreconditionFailed = 412,
        Status413PayloadTooLarge = 413,
        Status414UriTooLong = 414,
        Status415UnsupportedMediaType = 415,
        Status416RangeNotSatisfiable = 416,
        Status417ExpectationFailed = 417,
        Status422UnprocessableEntity = 422,
        Status429TooManyRequests = 429,
        Status451UnavailableForLegalReasons = 451,
        Status500InternalServerError = 500,
        Status501NotImplemented = 501,
        Status502BadGateway = 502,
        Status503ServiceUnavailable = 503,
        Status504GatewayTimeout = 504,
        Status505HttpVersionNotsupported = 505,

        // Aliases
        BadRequest = Status400BadRequest,
        /// <summary>
        /// Aliases share the value of their Status-style names, so Enum.IsDefined accepts them and
        /// ConvertValue parses "BadRequest" to 400; which of the two names Enum.ToString returns
        /// for a shared value is not defined.
        /// </summary>
        BadGateway = Status502BadGateway,
    }
}
