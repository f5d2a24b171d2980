using System;

namespace SelrazoClient.Models.Exceptions
{
    /// <summary>
    /// An error whose message is meant for the user; ExitApplication says the program ends after it.
    /// </summary>
    public class FriendlyException : Exception
    {
        public FriendlyException(string message, bool exitApplication) : base(message)
        {
            ExitApplication = exitApplication;
        }

        public bool ExitApplication { get; }
    }

    /// <summary>
    /// A 500 reply from the migration API.
    /// </summary>
    public class ApiResponseException : Exception
    {
        public ApiResponseException(ErrorResponse errorResponse, string endpoint) : base(errorResponse?.ErrorMessage)
        {
            ErrorResponse = errorResponse;
            Endpoint = endpoint;
        }

        public ErrorResponse ErrorResponse { get; }
        public string Endpoint { get; }
    }
}
