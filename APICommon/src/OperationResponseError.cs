/*
 * Defines operation response error codes, with NoError at zero and every other value marking a
 * failure.
 */
namespace APICommon
{
    public enum OperationResponseError
    {
        NoError = 0,
        NotInitialised = 1,
        ExtractError = 2,
        ServerError = 3,
        InvalidRequest = 4
    }
}
