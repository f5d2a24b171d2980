using System;

namespace SelrazoClient.Models
{
    /// <summary>
    /// The tokens that the identity server issues; the expiry time is set on receipt.
    /// </summary>
    public class VonToken
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string id_token { get; set; }
        public int expires_in { get; set; }
        public DateTime ExpireTime { get; set; }

        public void SetExpireTime()
        {
            ExpireTime = DateTime.Now.AddSeconds(expires_in);
        }

        public bool HasExpired()
        {
            return DateTime.Now >= ExpireTime;
        }
    }
}
