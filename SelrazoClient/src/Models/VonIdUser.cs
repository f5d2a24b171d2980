using System;

namespace SelrazoClient.Models
{
    /// <summary>
    /// The signed-in user as the identity server's userinfo gives it.
    /// </summary>
    public class VonIdUser
    {
        public string Email { get; set; }
        public string CustomerName { get; set; }
        public Guid CustomerId { get; set; }
    }

    /// <summary>
    /// The user as the migration API knows it; the client only needs to know that there is one.
    /// </summary>
    public class ClientUser
    {
    }

    /// <summary>
    /// The signed-in user, from the identity server and from the migration API.
    /// </summary>
    public class Session
    {
        public ClientUser ClientUser { get; set; }
        public VonIdUser VonIdUser { get; set; }
    }
}
