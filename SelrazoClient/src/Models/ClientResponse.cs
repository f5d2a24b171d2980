namespace SelrazoClient.Models
{
    /// <summary>
    /// The migration API's reply envelope: the payload, or an error text for the user.
    /// </summary>
    public class ClientResponse<T>
    {
        public T Payload { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// The body of a 500 reply from the migration API.
    /// </summary>
    public class ErrorResponse
    {
        public string ErrorMessage { get; set; }
        public string ErrorId { get; set; }
    }
}
