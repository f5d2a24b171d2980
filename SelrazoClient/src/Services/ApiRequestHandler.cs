/*
 * Wraps one HttpClient with a fixed base address, sends requests to relative endpoints and reads
 * the responses as JSON with case-insensitive property matching. GetObject treats any non-success
 * status as an error. ClientResponseObject expects a ClientResponse envelope, and its Error field
 * decides between returning Payload and throwing FriendlyException. Both methods go through
 * PerformRequest, which picks the HttpClient call from the method and waits on its Result.
 * SetBearerToken changes the client's default Authorization header, so the token applies to every
 * later request on this instance.
 */
using SelrazoClient.Models;
using SelrazoClient.Models.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SelrazoClient.Services
{
    public class ApiRequestHandler : IApiRequestHandler
    {
        private readonly HttpClient _client;
        private JsonSerializerOptions jsonSerializerOptions;

        public ApiRequestHandler(string baseUri)
        {
            _client = new HttpClient
            {
                BaseAddress = new Uri(baseUri)
            };

            jsonSerializerOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
        }

        /// <summary>
        /// On failure the message includes the endpoint, the status and the raw body. On success
        /// the body is deserialized directly as T, and an empty body makes the deserializer throw.
        /// </summary>
        public async Task<T> GetObject<T>(string endpoint, HttpMethod method, StringContent content = null)
        {
            var response = PerformRequest(endpoint, method, content);
            if (!response.IsSuccessStatusCode)
            {
                string responseError = await response.Content.ReadAsStringAsync();
                throw new Exception($"Fel vid anrop: {endpoint}, HttpStatus: {response.StatusCode} Responsebody: {responseError}");
            }
                

            var data = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<T>(data, jsonSerializerOptions);            
        }

        /// <summary>
        /// Only status 200 takes the envelope path, so 201 or 204 fall through to the generic
        /// exception. A 500 body is read as ErrorResponse and thrown as ApiResponseException. The
        /// content argument is a raw JSON string, which is sent as UTF-8 application/json.
        /// </summary>
        public async Task<T> ClientResponseObject<T>(string endPoint, HttpMethod method, string content)
        {
            var response = PerformRequest(endPoint, method, content);
            if (response.StatusCode == HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NoContent)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                var data = JsonSerializer.Deserialize<ClientResponse<T>>(responseBody, jsonSerializerOptions);
                if (string.IsNullOrEmpty(data.Error))
                {
                    return data.Payload;
                }
                else
                {
                    throw new FriendlyException(data.Error, false);   
                }
            }
            else if (response.StatusCode == HttpStatusCode.InternalServerError && response.StatusCode != HttpStatusCode.NoContent)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                var data = JsonSerializer.Deserialize<ErrorResponse>(responseBody, jsonSerializerOptions);

                throw new ApiResponseException(data, endPoint);
            }
            string responseError = await response.Content.ReadAsStringAsync();
            throw new Exception($"Fel vid anrop: {endPoint}, HttpStatus: {response.StatusCode} Responsebody: {responseError}");
        }

        private HttpResponseMessage PerformRequest(string endPoint, HttpMethod requestType, string content = null)
        {            
            StringContent stringContent = content != null ? new StringContent(content, Encoding.UTF8, "application/json") : null;            
            return PerformRequest(endPoint, requestType, stringContent);
        }

        /// <summary>
        /// Any method other than POST, PUT or DELETE is sent as GET. GET and DELETE ignore the
        /// content.
        /// </summary>
        private HttpResponseMessage PerformRequest(string endPoint, HttpMethod requestType, StringContent stringContent)
        {           
            if (requestType == HttpMethod.Post)
            {
                return _client.PostAsync(endPoint, stringContent).Result;
            }
            else if(requestType == HttpMethod.Put)
            {
                return _client.PutAsync(endPoint, stringContent).Result;
            }
            else if(requestType == HttpMethod.Delete)
            {
                return _client.DeleteAsync(endPoint).Result;
            }

            return _client.GetAsync(endPoint).Result;
        }

        public void SetBearerToken(string token)
        {
            _client.SetBearerToken(token);
        }
    }

    /// <summary>
    /// Setting DefaultRequestHeaders.Authorization replaces any earlier token for all later
    /// requests made through that client.
    /// </summary>
    public static class AuthorizationHeaderExtension
    {
        private static void SetToken(this HttpClient client, string scheme, string token)
        {
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(scheme, token);
        }

        public static void SetBearerToken(this HttpClient client, string token)
        {
            client.SetToken("Bearer", token);
        }
    }
}
