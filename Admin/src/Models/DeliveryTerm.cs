/*
 * Pairs a LEVVILLK string with a TEXT string as a plain data holder.
 */
namespace Admin.Models
{
    public class DeliveryTerm
    {
        public string LEVVILLK { get; set; }
        public string TEXT { get; set; }
    }
}
