/*
 * Reuses ApiRequestHandler unchanged, passing only its base URI through.
 */
using System.Text.Json;
using System.Net.Http;

namespace SelrazoClient.Services
{
    public class VismaConnectRequestHandler : ApiRequestHandler
    {

        public VismaConnectRequestHandler(string baseUri) : base(baseUri) 
        {
        }
    }
}
