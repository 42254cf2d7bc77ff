/*
 * Lists the reasons a recognition can be canceled; NoError comes first, so it is the enum's
 * default zero value.
 */
namespace Recognition.Interfaces
{
    public enum CancellationErrors
    {
        NoError,
        AuthenticationFailure,
        BadRequest,
        TooManyRequests,
        Forbidden,
        ConnectionFailure,
        ServiceTimeout,
        ServiceError,
        ServiceUnavailable,
        RuntimeError,
        KeyServiceError
    }
}
